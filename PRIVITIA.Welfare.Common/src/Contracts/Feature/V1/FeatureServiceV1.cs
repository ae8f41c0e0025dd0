/*
 * Defines the data contracts of the version-1 feature service: descriptions of a feature and its
 * fields, the values filled into those fields, feature list entries and a result with a success
 * flag, messages and a log. Values form a tree. A FieldValueObject holds child FieldValue entries
 * and a FieldValueList holds FieldValueObject rows, in parallel with how a FieldDescription nests
 * further descriptions through ObjectDescription. All contracts share one data contract namespace,
 * which is part of each type's wire name, so both sides must use the same one.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;

namespace PRIVITIA.Welfare.Common.Contracts.Feature.V1
{
    #region Messages and Data objects

    /// <summary>
    /// Each KnownType lets the data contract serializer accept that subclass wherever a FieldValue
    /// is declared, for example inside FieldValueObject.Fields or FeatureValues.Values. A new
    /// subclass sent over the wire has to be listed here as well.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.KnownType(typeof(FieldValueBool))]
    [System.Runtime.Serialization.KnownType(typeof(FieldValueDateTime))]
    [System.Runtime.Serialization.KnownType(typeof(FieldValueInteger))]
    [System.Runtime.Serialization.KnownType(typeof(FieldValueObject))]
    [System.Runtime.Serialization.KnownType(typeof(FieldValueList))]
    [System.Runtime.Serialization.KnownType(typeof(FieldValueString))]
    [System.Runtime.Serialization.KnownType(typeof(FieldValuePassword))]
    [System.Runtime.Serialization.KnownType(typeof(FieldValueHidden))]
    [System.Runtime.Serialization.KnownType(typeof(FieldValueReadOnly))]
    [System.Runtime.Serialization.DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public class FieldValue
    {
        [System.Runtime.Serialization.DataMember]
        public string Name { get; set; }

        [System.Runtime.Serialization.DataMember]
        public FieldType Type { get; set; }

        /// <summary>
        /// The value is carried as a string, whatever the field's Type.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Value { get; set; }
    }

    [Serializable]
    [System.Runtime.Serialization.DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public class FieldValueObject : FieldValue
    {
        /// <summary>
        /// These defaults apply only to objects built in code. The data contract serializer does
        /// not run constructors when reading, so after deserialization Type and Fields hold
        /// whatever the message contained.
        /// </summary>
        public FieldValueObject()
        {
            Type = FieldType.Object;
            Fields = new List<FieldValue>();
        }

        [System.Runtime.Serialization.DataMember]
        public int Index { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ObjectName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public List<FieldValue> Fields { get; set; }
    }

    [Serializable]
    [System.Runtime.Serialization.DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public class FieldValueList : FieldValue
    {
        public FieldValueList()
        {
            Type = FieldType.List;
            // Starts as an empty list so callers can add rows without creating one; the
            // deserialization caveat on FieldValueObject applies here too.
            Values = new List<FieldValueObject>();
        }

        [System.Runtime.Serialization.DataMember]
        public string ObjectName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public List<FieldValueObject> Values { get; set; }
    }

    [Serializable]
    [System.Runtime.Serialization.DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public class FeatureValues
    {
        public FeatureValues()
        {
            // An empty list here means a freshly built FeatureValues can be filled at once.
            Values = new List<FieldValue>();
        }

        [System.Runtime.Serialization.DataMember]
        public List<FieldValue> Values { get; set; }
    }

    /// <summary>
    /// Unlike the other contracts here, it has no [Serializable] attribute and no constructor, so
    /// ObjectDescription and Options stay null until they are assigned.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public class FieldDescription
    {

        [System.Runtime.Serialization.DataMember]
        public string Name { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string DisplayName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Description { get; set; }

        [System.Runtime.Serialization.DataMember]
        public FieldType Type { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool HaveCulture { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ObjectName { get; set; }

        /// <summary>
        /// Recursive: each nested description can carry its own ObjectDescription, to any depth.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<FieldDescription> ObjectDescription { get; set; }

        [System.Runtime.Serialization.DataMember]
        public List<string> Options { get; set; }
    }

    [Serializable]
    [System.Runtime.Serialization.DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public class FeatureDescription
    {
        public FeatureDescription()
        {
            // Fields starts empty for objects built in code; deserialized instances get whatever
            // the message held.
            Fields = new List<FieldDescription>();
        }

        [System.Runtime.Serialization.DataMember]
        public string Name { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Description { get; set; }

        [System.Runtime.Serialization.DataMember]
        public List<FieldDescription> Fields { get; set; }
    }

    [Serializable]
    [System.Runtime.Serialization.DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public class Feature
    {
        [System.Runtime.Serialization.DataMember]
        public string Id { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Description { get; set; }
    }

    [Serializable]
    [System.Runtime.Serialization.DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public class FeatureMessage
    {
        [System.Runtime.Serialization.DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Each message has its own Success flag, separate from FeatureResult.Success.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool Success { get; set; }
    }

    [Serializable]
    [System.Runtime.Serialization.DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public class FeatureResult
    {
        public FeatureResult()
        {
            Messages = new List<FeatureMessage>();
        }

        /// <summary>
        /// Nothing in these classes derives this flag from the flags of the individual Messages;
        /// the sender sets both.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool Success { get; set; }

        [System.Runtime.Serialization.DataMember]
        public List<FeatureMessage> Messages { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Log { get; set; }
    }
    #endregion
}

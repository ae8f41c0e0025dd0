/*
 * Seven FieldValue subtypes add no members of their own. Each differs only in the FieldType its
 * constructor assigns to the inherited Type, so a value created with new carries its kind from the
 * start. All seven share one data contract namespace, which becomes part of their XML names.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;

namespace PRIVITIA.Welfare.Common.Contracts.Feature.V1
{
    /// <summary>
    /// The Namespace becomes part of the serialized XML name, so changing it on any of these
    /// classes stops existing peers from matching them.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public class FieldValueBool : FieldValue
    {
        /// <summary>
        /// DataContractSerializer does not call this constructor when reading a message, so this
        /// assignment covers only instances built in code.
        /// </summary>
        public FieldValueBool()
        {
            Type = FieldType.Bool;
        }
    }

    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public class FieldValueDateTime : FieldValue
    {
        public FieldValueDateTime()
        {
            Type = FieldType.DateTime;
        }
    }

    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public class FieldValueInteger : FieldValue
    {
        public FieldValueInteger()
        {
            Type = FieldType.Integer;
        }
    }

    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public class FieldValueString : FieldValue
    {
        public FieldValueString()
        {
            Type = FieldType.String;
        }
    }

    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public class FieldValuePassword : FieldValue
    {
        public FieldValuePassword()
        {
            Type = FieldType.Password;
        }
    }

    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public class FieldValueHidden : FieldValue
    {
        public FieldValueHidden()
        {
            Type = FieldType.Hidden;
        }
    }

    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public class FieldValueReadOnly : FieldValue
    {
        public FieldValueReadOnly()
        {
            // Every subtype sets a different FieldType, which keeps the class and its Type tag
            // matched one to one.
            Type = FieldType.ReadOnly;
        }
    }
}

/*
 * One configuration entry: a Key and a string Value of a given ConfigurationValueType, with
 * display text, a selection list, culture data, state, the DateTime and User members, and import
 * criteria. It is used by the V1 and V2 search, list and change-set contracts and by the V3
 * response inherited from V1.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V1
{
    [Serializable, DataContract]
    public class ConfigurationValue
    {
        [DataMember]
        public string[] ValueSelectionList { get; set; }

        [DataMember]
        public string ToolTipText { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool IsSystemValue { get; set; }

        [DataMember]
        public State State { get; set; }

        [DataMember]
        public string Culture { get; set; }

        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public ConfigurationValueType Type { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public DateTime DateTime { get; set; }

        [DataMember]
        public string User { get; set; }

        /// <summary>
        /// A flag kept separately from Culture; nothing here keeps it consistent with whether
        /// Culture is set.
        /// </summary>
        [DataMember]
        public bool HasCulture { get; set; }

        [DataMember]
        public string MetaKeyField { get; set; }

        [DataMember]
        public string ItemId { get; set; }

        [DataMember]
        public int Binding { get; set; }

        [DataMember]
        public ImportCriteria ImportCriteria { get; set; }

        [DataMember]
        public int ValueRealm { get; set; }

        [DataMember]
        public string ValidateInfo { get; set; }
    }
}

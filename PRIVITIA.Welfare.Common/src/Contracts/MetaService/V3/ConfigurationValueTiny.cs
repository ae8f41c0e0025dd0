/*
 * Data contract for a single configuration entry as a string key and value, tagged with the
 * ConfigurationValueType and State enums from the V1 contract namespace.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public class ConfigurationValueTiny
    {
        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType Type { get; set; }

        [DataMember]
        public PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State State { get; set; }
    }
}

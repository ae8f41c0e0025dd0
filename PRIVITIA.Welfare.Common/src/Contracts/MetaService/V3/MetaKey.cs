/*
 * Data contract describing one meta key: its Key string, value type, binding, a HasCulture flag, a
 * Digest string, an integer Level and its ValueRealm.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public class MetaKey
    {
        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public ConfigurationValueType Type { get; set; }

        [DataMember]
        public MetaBindingType Binding { get; set; }

        [DataMember]
        public bool HasCulture { get; set; }

        [DataMember]
        public string Digest { get; set; }

        [DataMember]
        public int Level { get; set; }

        [DataMember]
        public ValueRealm ValueRealm { get; set; }
    }
}

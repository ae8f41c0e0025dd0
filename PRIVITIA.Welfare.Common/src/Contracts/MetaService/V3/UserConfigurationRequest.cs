/*
 * Request contract identifying a user configuration entry by domain, identity, application key and
 * key, with KeyValue carrying the string value. Every field is an unvalidated string.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public class UserConfigurationRequest
    {
        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public string Identity { get; set; }

        [DataMember]
        public string ApplicationKey { get; set; }

        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string KeyValue { get; set; }
    }
}

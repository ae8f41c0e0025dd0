/*
 * Addresses one user configuration setting by Domain, Identity, ApplicationKey and Key, with
 * KeyValue carrying its value.
 */
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V2
{
    [DataContract]
    public class UserConfigurationRequest
    {
        [DataMember]
        public string Domain;

        [DataMember]
        public string Identity;

        [DataMember]
        public string ApplicationKey;

        [DataMember]
        public string Key;

        [DataMember]
        public string KeyValue;
    }
}

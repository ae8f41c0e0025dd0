/*
 * Carries a key as an XML string together with a friendly name.
 */
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V1
{
    [DataContract]
    public class DataProtectionKey
    {
        [DataMember]
        public string FriendlyName { get; set; }

        [DataMember]
        public string Xml { get; set; }
    }
}

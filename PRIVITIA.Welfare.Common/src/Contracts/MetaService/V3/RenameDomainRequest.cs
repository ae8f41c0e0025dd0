/*
 * Request contract carrying a DomainId with the name, description and TssDomainId to store for it.
 * Unlike the create request, it has no country code or culture.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public class RenameDomainRequest
    {
        [DataMember]
        public string DomainId { get; set; }

        [DataMember]
        public string DomainName { get; set; }

        [DataMember]
        public string DomainDescription { get; set; }

        [DataMember]
        public string TssDomainId { get; set; }
    }
}

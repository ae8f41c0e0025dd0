/*
 * Data contract with the string fields for creating a domain: identifier, name, description,
 * TssDomainId, country code and default culture. No defaults are set, so a field that is not sent
 * stays null.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public class CreateDomainRequest
    {
        [DataMember]
        public string DomainId { get; set; }

        [DataMember]
        public string DomainName { get; set; }

        [DataMember]
        public string DomainDescription { get; set; }

        [DataMember]
        public string TssDomainId { get; set; }

        [DataMember]
        public string CountryCode { get; set; }

        [DataMember]
        public string DefaultCulture { get; set; }
    }
}

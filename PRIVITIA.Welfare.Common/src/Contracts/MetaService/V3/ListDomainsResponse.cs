/*
 * Returns the listed domains as an array of ConfigurationDomainInfo entries.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable, DataContract]
    public class ListDomainsResponse
    {
        [DataMember]
        public ConfigurationDomainInfo[] Domains { get; set; }
    }
}

/*
 * Carries a single Domain string as the input to a domain listing.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    public class ListDomainsRequest
    {
        [DataMember]
        public string Domain { get; set; }
    }
}

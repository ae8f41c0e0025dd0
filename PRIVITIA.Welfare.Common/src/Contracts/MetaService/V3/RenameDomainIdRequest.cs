/*
 * Request contract carrying the current and the new identifier, used to change a domain's
 * DomainId.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public class RenameDomainIdRequest
    {
        [DataMember]
        public string OldDomainId { get; set; }

        [DataMember]
        public string NewDomainId { get; set; }
    }
}

/*
 * Data contract that names the domain to delete by its string DomainId alone.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public class DeleteDomainRequest
    {
        [DataMember]
        public string DomainId { get; set; }
    }
}

/*
 * Wraps one page of AuditLog records with Offset, Count and TotalCount, the same shape as
 * ApiLogBrowseResult.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public class AuditLogList
    {
        [DataMember]
        public int Offset { get; set; }

        [DataMember]
        public int Count { get; set; }

        [DataMember]
        public int TotalCount { get; set; }

        [DataMember]
        public IEnumerable<AuditLog> Logs { get; set; }
    }
}

/*
 * Selection criteria for audit log records that mirror most AuditLog members, with an optional
 * Start/Stop time window held as nullable dates.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public class AuditFilter
    {
        public AuditFilter()
        {
            // This default applies only to instances built with new; DataContractSerializer skips
            // constructors when it deserializes, so a received filter's Status comes from the
            // message or from the enum's default value.
            Status = AuditStatus.Any;
        }

        [DataMember]
        public DateTime? Start { get; set; }

        [DataMember]
        public DateTime? Stop { get; set; }

        [DataMember]
        public string Category { get; set; }

        [DataMember]
        public string Application { get; set; }

        [DataMember]
        public string Method { get; set; }

        [DataMember]
        public AuditStatus Status { get; set; }

        [DataMember]
        public string MetaDomainId { get; set; }

        [DataMember]
        public string TssDomainId { get; set; }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public string PersonId { get; set; }

        [DataMember]
        public string Delegate { get; set; }
    }
}

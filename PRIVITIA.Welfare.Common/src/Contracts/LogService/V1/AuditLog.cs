/*
 * One audit record: when it was created, which application, category and method it concerns, its
 * status, the domain, user, person and delegate identifiers involved, and its key/value context
 * pairs.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public class AuditLog
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public DateTime Created { get; set; }

        [DataMember]
        public string Application { get; set; }

        [DataMember]
        public string Category { get; set; }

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

        /// <summary>
        /// An array rather than an IEnumerable, unlike the browse types; nothing initializes it, so
        /// it stays null until set.
        /// </summary>
        [DataMember]
        public AuditContext[] Context { get; set; }
    }
}

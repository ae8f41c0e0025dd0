/*
 * Holds one string sequence for each of five AuditFilter criteria (Categories, Applications,
 * Methods, MetaDomainIds and TssDomainIds), so the values for those criteria travel together in a
 * single contract object.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public class AuditFilterOptions
    {
        [DataMember]
        public IEnumerable<string> Categories { get; set; }

        [DataMember]
        public IEnumerable<string> Applications { get; set; }

        [DataMember]
        public IEnumerable<string> Methods { get; set; }

        [DataMember]
        public IEnumerable<string> MetaDomainIds { get; set; }

        [DataMember]
        public IEnumerable<string> TssDomainIds { get; set; }
    }
}

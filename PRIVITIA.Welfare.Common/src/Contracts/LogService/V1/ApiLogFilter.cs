/*
 * Criteria for selecting API log entries; most members mirror ApiLogEntry, but the enum, time and
 * duration members are nullable so a filter can leave them unset, and start time and duration each
 * appear as a lower and an upper bound.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public class ApiLogFilter
    {
        [DataMember]
        public string DomainId { get; set; }

        [DataMember]
        public ApiLogEntrySource? Source { get; set; }

        [DataMember]
        public string Consumer { get; set; }

        [DataMember]
        public string Provider { get; set; }

        [DataMember]
        public string Api { get; set; }

        [DataMember]
        public string Method { get; set; }

        [DataMember]
        public DateTime? StartTimeFrom { get; set; }

        [DataMember]
        public DateTime? StartTimeTo { get; set; }

        /// <summary>
        /// Paired with DurationShorterThan to form a range; for example, 2 s here and 10 s there
        /// bracket the durations between them.
        /// </summary>
        [DataMember]
        public TimeSpan? DurationLongerThan { get; set; }

        [DataMember]
        public TimeSpan? DurationShorterThan { get; set; }

        [DataMember]
        public ApiLogEntryStatus? Status { get; set; }

        [DataMember]
        public IEnumerable<ApiLogEntryProperty> Properties { get; set; }
    }
}

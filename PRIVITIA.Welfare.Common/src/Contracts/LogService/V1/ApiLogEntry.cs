/*
 * Describes one logged API call: consumer, provider, API and method, when it started, how long it
 * took, its status, and free-form key/value properties, in the contract namespace shared by the
 * other log types.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public class ApiLogEntry
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string DomainId { get; set; }

        [DataMember]
        public ApiLogEntrySource Source { get; set; }

        [DataMember]
        public string Consumer { get; set; }

        [DataMember]
        public string Provider { get; set; }

        [DataMember]
        public string Api { get; set; }

        [DataMember]
        public string Method { get; set; }

        [DataMember]
        public DateTime StartTime { get; set; }

        /// <summary>
        /// DataContractSerializer writes a TimeSpan as an xs:duration string rather than as a
        /// number of ticks.
        /// </summary>
        [DataMember]
        public TimeSpan Duration { get; set; }

        [DataMember]
        public ApiLogEntryStatus Status { get; set; }

        [DataMember]
        public IEnumerable<ApiLogEntryProperty> Properties { get; set; }
    }
}

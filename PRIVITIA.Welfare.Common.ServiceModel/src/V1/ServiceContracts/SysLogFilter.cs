/*
 * Query criteria for log entries, serialized as a data contract in its own namespace and also
 * marked Serializable.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [DataContract(Namespace = "PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts")]
    [Serializable()]
    public class SysLogFilter
    {
        [DataMember]
        public DateTime StartDateTime { get; set; }

        [DataMember]
        public DateTime EndDateTime { get; set; }

        [DataMember]
        public string HostName { get; set; }

        /// <summary>
        /// Nullable, unlike the LogLevel and Facility of SysLogItem, so a filter can leave the
        /// level and facility unset.
        /// </summary>
        [DataMember]
        public SysLogLevel? LogLevel { get; set; }

        [DataMember]
        public SysLogFacility? Facility { get; set; }

        [DataMember]
        public string SubDomain { get; set; }

        [DataMember]
        public string Source { get; set; }

        [DataMember]
        public string LogContext { get; set; }

        [DataMember]
        public string CorrelationId { get; set; }
        
        /// <summary>
        /// A plain int, so a count that is never set arrives as zero.
        /// </summary>
        [DataMember]
        public int ItemCount { get; set; }
    }
}

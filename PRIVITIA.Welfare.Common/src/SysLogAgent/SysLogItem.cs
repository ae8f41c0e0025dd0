using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.SysLogAgent
{
    /// <summary>
    /// Describes an entry for a SysLog.
    /// </summary>
    [DataContract]
    public class SysLogItem : ISysLogItem
    {
        /// <summary>
        /// Gets the string content of the items.
        /// </summary>
        /// <returns></returns>
        [DataMember]
        public string Content { get; set; }

        /// <summary>
        /// Gets the <see cref="ISysLogItemContext">contextual information</see> associated with the item.
        /// </summary>
        [DataMember]
        public IEnumerable<SysLogItemContext> SysLogItemContext { get; set; }

        [DataMember]
        public string CorrelationId { get; set; }

        /// <summary>
        /// Gets the domain associated with this log item.
        /// </summary>
        /// <returns></returns>
        [DataMember]
        public string Domain { get; set; }

        /// <summary>
        /// Gets the facility that this log item is associated with.
        /// </summary>
        /// <returns></returns>
        [DataMember]
        public Facility Facility { get; set; }

        /// <summary>
        /// Gets the host name that originated this log.
        /// </summary>
        [DataMember]
        public string HostName { get; set; }

        /// <summary>
        /// Gets the log level associated with this log item.
        /// </summary>
        /// <returns></returns>
        [DataMember]
        public LogLevel LogLevel { get; set; }

        /// <summary>
        /// Gets the time associated with this lot item.
        /// </summary>
        [DataMember]
        public DateTime LogTime { get; set; }

        /// <summary>
        /// Gets the message associated with this log item.
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Gets the source of this log item.
        /// </summary>
        /// <returns></returns>
        [DataMember]
        public string Source { get; set; }
    }
}

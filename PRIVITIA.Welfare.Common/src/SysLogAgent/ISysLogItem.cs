using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.SysLogAgent
{
    /// <summary>
    /// Describes an entry for a SysLog. Abstracted from the PRIVITIA.Welfare.Common.SysLog.
    /// </summary>
    public interface ISysLogItem
    {
        /// <summary>
        /// Gets the string content of the items.
        /// </summary>
        /// <returns></returns>
        string Content { get; }

        /// <summary>
        /// Gets the <see cref="ISysLogItemContext">contextual information</see> associated with the item.
        /// </summary>
        IEnumerable<SysLogItemContext> SysLogItemContext { get; }

        /// <summary>
        /// The primary identifier of the log item.  Typically this is used as an
        /// additional identifier for grouping log items together.
        /// </summary>
        string CorrelationId { get; }

        /// <summary>
        /// Gets the domain associated with this log item.
        /// </summary>
        /// <returns></returns>
        string Domain { get; }

        /// <summary>
        /// Gets the facility that this log item is associated with.
        /// </summary>
        /// <returns></returns>
        Facility Facility { get; }

        /// <summary>
        /// Gets the host name that originated this log.
        /// </summary>
        string HostName { get; }

        /// <summary>
        /// Gets the log level associated with this log item.
        /// </summary>
        /// <returns></returns>
        LogLevel LogLevel { get; }

        /// <summary>
        /// Gets the time associated with this lot item.
        /// </summary>
        DateTime LogTime { get; }

        /// <summary>
        /// Gets the message associated with this log item.
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Gets the source of this log item.
        /// </summary>
        /// <returns></returns>
        string Source { get; }
    }
}

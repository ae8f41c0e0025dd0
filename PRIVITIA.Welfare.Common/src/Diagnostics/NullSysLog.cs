/*
 * Implements ISysLogBase as a no-op: every method ignores its arguments and writes nothing, and
 * each Report overload returns string.Empty instead of a log id. An instance can stand wherever an
 * ISysLogBase is required but no output is wanted. Callers that keep or show the returned id must
 * accept an empty string.
 */
using System;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    /// <summary>
    /// Syslog that ignores everything that is reported to it and always returns an empty log id
    /// </summary>
    public class NullSysLog : ISysLogBase
    {
        /// <summary>
        /// Stores nothing, so information added here never shows up in any later report.
        /// </summary>
        public void AddInformation(string key, string value)
        {
        }

        /// <summary>
        /// Returns an empty id for any level, including calls routed here by
        /// SysLogExtensions.Report when no exception is given.
        /// </summary>
        public string Report(string message, SysLogAgent.LogLevel level)
        {
            return string.Empty;
        }

        /// <summary>
        /// The single-message overloads, one per level from Emergency down to Debug, all behave
        /// alike: no output and an empty id.
        /// </summary>
        public string ReportEmergency(string message)
        {
            return string.Empty;
        }

        public string ReportEmergency(string message, string content)
        {
            return string.Empty;
        }

        /// <summary>
        /// The exception is never read, so a null exception or one without a stack trace makes no
        /// difference.
        /// </summary>
        public string ReportEmergency(string message, Exception e)
        {
            return string.Empty;
        }

        public string ReportAlert(string message)
        {
            return string.Empty;
        }

        public string ReportAlert(string message, string content)
        {
            return string.Empty;
        }

        public string ReportAlert(string message, Exception e)
        {
            return string.Empty;
        }

        public string ReportCritical(string message)
        {
            return string.Empty;
        }

        public string ReportCritical(string message, string content)
        {
            return string.Empty;
        }

        public string ReportCritical(string message, Exception e)
        {
            return string.Empty;
        }

        public string ReportError(string message)
        {
            return string.Empty;
        }

        public string ReportError(string message, string content)
        {
            return string.Empty;
        }

        public string ReportError(string message, Exception e)
        {
            return string.Empty;
        }

        public string ReportWarning(string message)
        {
            return string.Empty;
        }

        public string ReportWarning(string message, string content)
        {
            return string.Empty;
        }

        public string ReportWarning(string message, Exception e)
        {
            return string.Empty;
        }

        public string ReportNotice(string message)
        {
            return string.Empty;
        }

        public string ReportNotice(string message, string content)
        {
            return string.Empty;
        }

        public string ReportNotice(string message, Exception e)
        {
            return string.Empty;
        }

        /// <summary>
        /// Both subDomain and content are dropped, unlike in SysLogBaseWrapper, which stores them
        /// as information entries.
        /// </summary>
        public string ReportNotice(string message, string subDomain, string content)
        {
            return string.Empty;
        }

        public string ReportInformation(string message)
        {
            return string.Empty;
        }

        public string ReportInformation(string message, string subDomain, string content)
        {
            return string.Empty;
        }

        public string ReportInformation(string message, string content)
        {
            return string.Empty;
        }

        public string ReportInformation(string message, Exception e)
        {
            return string.Empty;
        }

        /// <summary>
        /// Debug reports are discarded like all the other levels; no level is treated differently.
        /// </summary>
        public string ReportDebug(string message)
        {
            return string.Empty;
        }

        public string ReportDebug(string message, string content)
        {
            return string.Empty;
        }

        public string ReportDebug(string message, Exception e)
        {
            return string.Empty;
        }
    }
}

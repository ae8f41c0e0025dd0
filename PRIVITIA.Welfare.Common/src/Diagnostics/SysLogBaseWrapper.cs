using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    /// <summary>
    /// Base class for <see cref="ISysLogBase"/>, which completes <see cref="ISysLogBase"/> by implementing
    /// <see cref="AddInformation"/>, <see cref="Report(string, PRIVITIA.Welfare.Common.SysLogAgent.LogLevel)"/>,
    /// and correctly clean up after a report is sent with the syslog-specific <see cref="Report(string, LogLevel, System.Collections.Generic.Dictionary{string, string})"/>.
    /// </summary>
    /// <remarks>Also implements utility methods that has an <see cref="Exception"/> object as a param</remarks>
    public abstract class SysLogBaseWrapper : ISysLogBase
    {
        private readonly Dictionary<string, string> _information;

        /// <summary>
        /// Empty constructor that does nothing except generating the information-dictionary.
        /// </summary>
        protected SysLogBaseWrapper()
        {
            _information = new Dictionary<string, string>();
        }

        /// <summary>
        /// Adds some value to describe the situation that is about to be reported. 
        /// Multiple Information-objects can be created per log-message.
        /// </summary>
        /// <param name="key">Key to identify the information (ie "User Identity")</param>
        /// <param name="value">The information that is added (ie the user identity)</param>
        public void AddInformation(string key, string value)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            if (value == null)
                throw new ArgumentNullException("value");
            _information[key] = value;
        }

        /// <summary>
        /// Reports the state to this syslog, sequentially writing logs to the target that is connected
        /// to this syslog, with a timestamp for every log.
        /// </summary>
        /// <remarks>Does not manipulate the config</remarks>
        public string Report(string message, Welfare.Common.SysLogAgent.LogLevel level)
        {
            return ReportAndClear(message, level);
        }

        /// <summary>
        /// Emergency: 0 | The system is unusable or near failowing. Response: Immediately.
        /// </summary>
        public string ReportEmergency(string message)
        {
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Emergency);
        }

        /// <summary>
        /// Emergency: 0 | The system is unusable or near failowing. Response: Immediately.
        /// </summary>
        public string ReportEmergency(string message, string content)
        {
            _information["content"] = content;
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Emergency);
        }

        /// <summary>
        /// Emergency: 0 | The system is unusable or near failowing. Response: Immediately.
        /// </summary>
        public string ReportEmergency(string message, Exception e)
        {
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Emergency, e);
        }

        /// <summary>
        /// Alert: 1 | A severe or critical situation is definately about to happen. There exists a significant risk that systemfailure will occur within the next 72 hours. Response shall be made tomorrow.
        /// </summary>
        public string ReportAlert(string message)
        {
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Alert);
        }

        /// <summary>
        /// Alert: 1 | A severe or critical situation is definately about to happen. There exists a significant risk that systemfailure will occur within the next 72 hours. Response shall be made tomorrow.
        /// </summary>
        public string ReportAlert(string message, string content)
        {
            _information["content"] = content;
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Alert);
        }

        /// <summary>
        /// Alert: 1 | A severe or critical situation is definately about to happen. There exists a significant risk that systemfailure will occur within the next 72 hours. Response shall be made tomorrow.
        /// </summary>
        public string ReportAlert(string message, Exception e)
        {
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Alert, e);
        }

        /// <summary>
        /// Critical: 2 | A critical or dangerous situation has occured. The source could be a part that is failing and that has caused the system to malfunction. Response: Same day.
        /// </summary>
        public string ReportCritical(string message)
        {
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Critical);
        }

        /// <summary>
        /// Critical: 2 | A critical or dangerous situation has occured. The source could be a part that is failing and that has caused the system to malfunction. Response: Same day.
        /// </summary>
        public string ReportCritical(string message, string content)
        {
            _information["content"] = content;
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Critical);
        }

        /// <summary>
        /// Critical: 2 | A critical or dangerous situation has occured. The source could be a part that is failing and that has caused the system to malfunction. Response: Same day.
        /// </summary>
        public string ReportCritical(string message, Exception e)
        {
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Critical, e);
        }

        /// <summary>
        /// Error: 3 | An error has occured, but it has not affected the stability of the system. The developers will be able to see a fault in the system. Response: Monitored.
        /// </summary>
        public string ReportError(string message)
        {
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Error);
        }

        /// <summary>
        /// Error: 3 | An error has occured, but it has not affected the stability of the system. The developers will be able to see a fault in the system. Response: Monitored.
        /// </summary>
        public string ReportError(string message, string content)
        {
            _information["content"] = content;
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Error);
        }

        /// <summary>
        /// Error: 3 | An error has occured, but it has not affected the stability of the system. The developers will be able to see a fault in the system. Response: Monitored.
        /// </summary>
        public string ReportError(string message, Exception e)
        {
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Error, e);
        }

        /// <summary>
        /// Warning: 4 | Something unexpected occured, but not anything that is critical. Systemowners would not know of this event if they are not monitoring this. Response: None.
        /// </summary>
        public string ReportWarning(string message)
        {
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Warning);
        }

        /// <summary>
        /// Warning: 4 | Something unexpected occured, but not anything that is critical. Systemowners would not know of this event if they are not monitoring this. Response: None.
        /// </summary>
        public string ReportWarning(string message, string content)
        {
            _information["content"] = content;
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Warning);
        }

        /// <summary>
        /// Warning: 4 | Something unexpected occured, but not anything that is critical. Systemowners would not know of this event if they are not monitoring this. Response: None.
        /// </summary>
        public string ReportWarning(string message, Exception e)
        {
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Warning, e);
        }

        /// <summary>
        /// Notice: 5 | Something occured that one should keep an eye on, but not anything that is critical. System warnings and minor internal configuration or usage errors.
        /// </summary>
        public string ReportNotice(string message)
        {
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Notice);
        }

        /// <summary>
        /// Notice: 5 | Something occured that one should keep an eye on, but not anything that is critical. System warnings and minor internal configuration or usage errors.
        /// </summary>
        public string ReportNotice(string message, string content)
        {
            _information["content"] = content;
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Notice);
        }

        /// <summary>
        /// Notice: 5 | Something occured that one should keep an eye on, but not anything that is critical. System warnings and minor internal configuration or usage errors.
        /// </summary>
        public string ReportNotice(string message, Exception e)
        {
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Notice, e);
        }

        /// <summary>
        /// Notice: 5 | Something occured that one should keep an eye on, but not anything that is critical. System warnings and minor internal configuration or usage errors.
        /// </summary>
        public string ReportNotice(string message, string subDomain, string content)
        {
            _information["content"] = content;
            _information["subDomain"] = subDomain;
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Notice);
        }

        /// <summary>
        /// Information: 6 | Some information that should be interesting to keep, for example watching system load. Response: None.
        /// </summary>
        public string ReportInformation(string message)
        {
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Information);
        }

        /// <summary>
        /// Information: 6 | Some information that should be interesting to keep, for example watching system load. Response: None.
        /// </summary>
        public string ReportInformation(string message, string subDomain, string content)
        {
            _information["content"] = content;
            _information["subDomain"] = subDomain;
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Information);
        }

        /// <summary>
        /// Information: 6 | Some information that should be interesting to keep, for example watching system load. Response: None.
        /// </summary>
        public string ReportInformation(string message, string content)
        {
            _information["content"] = content;
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Information);
        }

        /// <summary>
        /// Information: 6 | Some information that should be interesting to keep, for example watching system load. Response: None.
        /// </summary>
        public string ReportInformation(string message, Exception e)
        {
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Information, e);
        }

        /// <summary>
        /// Debug: 7 | Debug-level messages that contains information that should only be visible under a special condition.
        /// </summary>
        public string ReportDebug(string message)
        {
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Debug);
        }

        /// <summary>
        /// Debug: 7 | Debug-level messages that contains information that should only be visible under a special condition.
        /// </summary>
        public string ReportDebug(string message, string content)
        {
            _information["content"] = content;
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Debug);
        }

        /// <summary>
        /// Debug: 7 | Debug-level messages that contains information that should only be visible under a special condition.
        /// </summary>
        public string ReportDebug(string message, Exception e)
        {
            return ReportAndClear(message, Welfare.Common.SysLogAgent.LogLevel.Debug, e);
        }

        private string ReportAndClear(string message, Welfare.Common.SysLogAgent.LogLevel level, Exception e = null)
        {
            if (e != null)
            {
                if (e.StackTrace == null)
                    _information["content"] = e.Message;
                else
                    _information["content"] = string.Format("{0}\n{1}", e.StackTrace, e.Message);
            }
            var result = Report(message, level, _information);
            _information.Clear();
            return result;
        }

        protected abstract string Report(string message, Welfare.Common.SysLogAgent.LogLevel level, Dictionary<string, string> information);

    }

    public static class SysLogExtensions
    {
        public static string Report(this ISysLogBase source, PRIVITIA.Welfare.Common.SysLogAgent.LogLevel level, string message, Exception exception = null)
        {
            if (source == null)
                return null;

            if (exception == null)
                return source.Report(message, level);

            switch (level)
            {
                case SysLogAgent.LogLevel.Emergency:
                    return source.ReportEmergency(message, exception);
                case SysLogAgent.LogLevel.Alert:
                    return source.ReportAlert(message, exception);
                case SysLogAgent.LogLevel.Critical:
                    return source.ReportCritical(message, exception);
                case SysLogAgent.LogLevel.Error:
                    return source.ReportError(message, exception);
                case SysLogAgent.LogLevel.Warning:
                    return source.ReportWarning(message, exception);
                case SysLogAgent.LogLevel.Notice:
                    return source.ReportNotice(message, exception);
                case SysLogAgent.LogLevel.Information:
                    return source.ReportInformation(message, exception);
                case SysLogAgent.LogLevel.Debug:
                    return source.ReportDebug(message, exception);
            }
            return null;
        }

    }
}

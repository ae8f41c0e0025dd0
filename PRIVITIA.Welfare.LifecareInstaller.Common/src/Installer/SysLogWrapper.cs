/*
 * Adapts the syslog reporting base class to the installer log. Each report is written to the
 * current ILog with its level translated to a log event type, and a fresh GUID string is returned
 * as the report's identifier. The Log property can be replaced after construction.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using SysLogAgent = PRIVITIA.Welfare.Common.SysLogAgent;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public class SysLogWrapper : SysLogBaseWrapper
    {
        public ILog Log { get; set; }

        public SysLogWrapper(ILog log)
        {
            Log = log;
        }

        protected override string Report(string message, SysLogAgent.LogLevel level, Dictionary<string, string> information)
        {
            Log.TraceMsg(Map(level), "{0}", message);
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Several syslog levels collapse into one event type: Notice joins Information, Alert
        /// joins Warning, Emergency joins Critical, and any unlisted level becomes Information.
        /// </summary>
        private static LogEventType Map(SysLogAgent.LogLevel level)
        {
            switch (level)
            {
                case SysLogAgent.LogLevel.Verbose:
                    return LogEventType.Verbose;

                case SysLogAgent.LogLevel.Information:
                case SysLogAgent.LogLevel.Notice:
                    return LogEventType.Information;

                case SysLogAgent.LogLevel.Alert:
                case SysLogAgent.LogLevel.Warning:
                    return LogEventType.Warning;

                case SysLogAgent.LogLevel.Error:
                    return LogEventType.Error;

                case SysLogAgent.LogLevel.Emergency:
                case SysLogAgent.LogLevel.Critical:
                    return LogEventType.Critical;

                default:
                    return LogEventType.Information;
            }
        }
    }
}

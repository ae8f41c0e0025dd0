/*
 * A logger that does nothing. It reports every level as disabled, discards entries and returns an
 * empty string, and hands out the do-nothing builder, whose Build leads back to this single shared
 * instance.
 */
using System;
using System.Collections.Generic;

namespace Velletec.SysLog.Client.Abstractions
{
    public class NullSysLogger : ISysLogger
    {
        public static NullSysLogger Instance { get; } = new NullSysLogger();

        private NullSysLogger() { }

        public ISysLoggerBuilder BuildUpon() => NullSysLoggerBuilder.Instance;

        public bool IsEnabled(SysLogLevel logLevel) => false;

        public string Log(SysLogLevel logLevel,
                          string message,
                          Exception? exception,
                          IEnumerable<KeyValuePair<string, string>>? context = null) => string.Empty;
    }
}

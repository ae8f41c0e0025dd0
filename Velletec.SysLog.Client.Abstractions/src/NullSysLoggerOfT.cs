/*
 * A generic do-nothing logger with one shared instance for each type argument. Like the
 * non-generic one, it disables every level and returns an empty string from Log.
 */
using System;
using System.Collections.Generic;

namespace Velletec.SysLog.Client.Abstractions
{
    public class NullSysLogger<T> : ISysLogger<T>
    {
        public static NullSysLogger<T> Instance { get; } = new NullSysLogger<T>();

        private NullSysLogger() { }

        /// <summary>
        /// Building from here leads to the non-generic NullSysLogger, not back to this type.
        /// </summary>
        public ISysLoggerBuilder BuildUpon() => NullSysLoggerBuilder.Instance;

        public bool IsEnabled(SysLogLevel logLevel) => false;

        public string Log(SysLogLevel logLevel,
                          string message,
                          Exception? exception,
                          IEnumerable<KeyValuePair<string, string>>? context = null) => string.Empty;
    }
}

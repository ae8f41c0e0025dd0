/*
 * Defines a logger that reports whether a severity is enabled, writes an entry with an optional
 * exception and context, and derives builders from itself.
 */
using System;
using System.Collections.Generic;

namespace Velletec.SysLog.Client.Abstractions
{
    public interface ISysLogger
    {
        ISysLoggerBuilder BuildUpon();

        bool IsEnabled(SysLogLevel logLevel);

        string Log(SysLogLevel logLevel,
                   string message,
                   Exception? exception,
                   IEnumerable<KeyValuePair<string, string>>? context = null);
    }
}

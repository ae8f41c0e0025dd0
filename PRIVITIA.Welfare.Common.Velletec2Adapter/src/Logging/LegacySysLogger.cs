/*
 * Each Log call builds a fresh legacy log object through the stored factory. It attaches the
 * logger's fixed context and then the call's own context, and reports the message at the
 * translated level. BuildUpon copies the fixed context into a new builder, so derived loggers can
 * add more entries without touching this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using Velletec.SysLog.Client.Abstractions;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Logging
{
    /// <summary>
    /// Legacy log adapter that uses the legacy syslog to log.
    /// </summary>
    public class LegacySysLogger : ISysLogger
    {
        /// <summary>
        /// Context attached to every entry this logger reports; it may be the very dictionary of
        /// the builder that created the logger.
        /// </summary>
        private readonly Dictionary<string, string> _context;
        private readonly Func<ISysLogBase> _sysLogFactory;

        /// <summary>
        /// The factory looks the domain up by id each time it runs, which is once per Log call.
        /// </summary>
        public LegacySysLogger(string source, string domainId)
            : this(() => new SysLog(source, (IConfigurationDomain) ConfigurationManager.GetDomain(domainId)))
        { }

        public LegacySysLogger(Func<ISysLogBase> sysLogFactory)
            : this(sysLogFactory, new Dictionary<string, string>())
        { }

        internal LegacySysLogger(Func<ISysLogBase> sysLogFactory, Dictionary<string, string> context)
        {
            _sysLogFactory = sysLogFactory;
            _context = context;
        }

        public ISysLoggerBuilder BuildUpon()
            => _context.Aggregate((ISysLoggerBuilder) new LegacySysLoggerBuilder(_sysLogFactory), (builder, entry) => builder.AddContext(entry.Key, entry.Value));

        /// <summary>
        /// IsActive is a static check on the legacy log, so the answer depends only on the level,
        /// not on this logger's source or domain.
        /// </summary>
        public bool IsEnabled(SysLogLevel logLevel) => SysLogBase.IsActive(Convert(logLevel));

        public string Log(SysLogLevel logLevel, string message, Exception exception, IEnumerable<KeyValuePair<string, string>> context = null)
        {
            // A new log object per call keeps one call's context from leaking into the next. The
            // logger's own context is added first and the call's context after it.
            var sysLog = _sysLogFactory();
            foreach (var contextKvp in _context)
            {
                sysLog.AddInformation(contextKvp.Key, contextKvp.Value);
            }

            foreach (var contextKvp in context ?? Enumerable.Empty<KeyValuePair<string, string>>())
            {
                sysLog.AddInformation(contextKvp.Key, contextKvp.Value);
            }

            return sysLog.Report(Convert(logLevel), message, exception);
        }

        private static SysLogAgent.LogLevel Convert(SysLogLevel sysLogLevel)
        {
            switch (sysLogLevel)
            {
                case SysLogLevel.Critical:
                    return SysLogAgent.LogLevel.Critical;
                case SysLogLevel.Fatal:
                    return SysLogAgent.LogLevel.Fatal;
                case SysLogLevel.Trace:
                    return SysLogAgent.LogLevel.Trace;
                case SysLogLevel.None:
                    return SysLogAgent.LogLevel.None;
                case SysLogLevel.Debug:
                    return SysLogAgent.LogLevel.Debug;
                case SysLogLevel.Verbose:
                    return SysLogAgent.LogLevel.Verbose;
                case SysLogLevel.Warn:
                    return SysLogAgent.LogLevel.Warn;
                case SysLogLevel.Info:
                    return SysLogAgent.LogLevel.Info;
                // The syslog levels without a legacy alias (Fatal, Warn and Info are Emergency,
                // Warning and Information).
                case SysLogLevel.Alert:
                    return SysLogAgent.LogLevel.Alert;
                case SysLogLevel.Error:
                    return SysLogAgent.LogLevel.Error;
                case SysLogLevel.Notice:
                    return SysLogAgent.LogLevel.Notice;
                default:
                    // Levels not listed here throw ArgumentOutOfRangeException, so IsEnabled and
                    // Log fail on them too.
                    throw new ArgumentOutOfRangeException(nameof(sysLogLevel), sysLogLevel, null);
            }
        }
    }
}

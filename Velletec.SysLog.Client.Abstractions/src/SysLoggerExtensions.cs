/*
 * Gives shorthand Log methods for each severity, each in two overloads: one takes an exception and
 * the other passes null for it. Every method rejects a null logger with ArgumentNullException,
 * then hands level, message, exception and context unchanged to ISysLogger.Log. It returns
 * whatever string that call returns, so filtering by IsEnabled and all formatting stay with the
 * implementation; the do-nothing logger returns an empty string.
 */
using System;
using System.Collections.Generic;

namespace Velletec.SysLog.Client.Abstractions
{
    public static class SysLoggerExtensions
    {
        /// <summary>
        /// Lets callers log without an exception at a level chosen at run time. Instance methods
        /// win over extensions, so logger.Log(level, message) reaches this method only because the
        /// interface method has no default for exception. A third argument that is a context
        /// sequence also lands here.
        /// </summary>
        public static string Log(this ISysLogger logger,
                                 SysLogLevel level,
                                 string message,
                                 IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            // Only the exception slot differs from the interface call; context, including null,
            // passes through as given.
            return logger.Log(level, message, null, context);
        }

        /// <summary>
        /// Each exception-taking overload forwards the exception without checking it, so a null
        /// exception is passed on as null.
        /// </summary>
        public static string LogEmergency(
            this ISysLogger logger,
            string message,
            Exception exception,
            IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            // The check runs before any call, so a null logger fails here even though extension
            // methods can be invoked on a null reference.
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            return logger.Log(SysLogLevel.Emergency, message, exception, context);
        }

        /// <summary>
        /// The overload without an exception. The same pattern repeats for every level below, from
        /// Emergency 0 through Debug 7.
        /// </summary>
        public static string LogEmergency(this ISysLogger logger,
                                          string message,
                                          IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            return logger.Log(SysLogLevel.Emergency, message, null, context);
        }

        /// <summary>
        /// Alert is severity 1, between Emergency and Critical; its two overloads mirror the
        /// Emergency pair exactly.
        /// </summary>
        public static string LogAlert(this ISysLogger logger,
                                      string message,
                                      Exception exception,
                                      IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            return logger.Log(SysLogLevel.Alert, message, exception, context);
        }

        public static string LogAlert(this ISysLogger logger,
                                      string message,
                                      IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            return logger.Log(SysLogLevel.Alert, message, null, context);
        }

        /// <summary>
        /// Critical is severity 2; the context sequence is handed over as the same reference the
        /// caller gave.
        /// </summary>
        public static string LogCritical(
            this ISysLogger logger,
            string message,
            Exception exception,
            IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            return logger.Log(SysLogLevel.Critical, message, exception, context);
        }

        public static string LogCritical(this ISysLogger logger,
                                         string message,
                                         IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            return logger.Log(SysLogLevel.Critical, message, null, context);
        }

        /// <summary>
        /// Error is severity 3, the first level below the three most urgent ones.
        /// </summary>
        public static string LogError(
            this ISysLogger logger,
            string message,
            Exception exception,
            IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            return logger.Log(SysLogLevel.Error, message, exception, context);
        }

        public static string LogError(this ISysLogger logger,
                                      string message,
                                      IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            return logger.Log(SysLogLevel.Error, message, null, context);
        }

        /// <summary>
        /// Warning is severity 4. No level filtering happens here, so even a disabled level still
        /// costs a call into the logger.
        /// </summary>
        public static string LogWarning(
            this ISysLogger logger,
            string message,
            Exception exception,
            IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            return logger.Log(SysLogLevel.Warning, message, exception, context);
        }

        public static string LogWarning(this ISysLogger logger,
                                        string message,
                                        IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            return logger.Log(SysLogLevel.Warning, message, null, context);
        }

        /// <summary>
        /// Notice is severity 5; the overload pair follows the same null-check-then-forward shape.
        /// </summary>
        public static string LogNotice(this ISysLogger logger,
                                       string message,
                                       Exception exception,
                                       IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            return logger.Log(SysLogLevel.Notice, message, exception, context);
        }

        public static string LogNotice(this ISysLogger logger,
                                       string message,
                                       IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            return logger.Log(SysLogLevel.Notice, message, null, context);
        }

        /// <summary>
        /// Information is severity 6.
        /// </summary>
        public static string LogInformation(
            this ISysLogger logger,
            string message,
            Exception exception,
            IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            return logger.Log(SysLogLevel.Information, message, exception, context);
        }

        public static string LogInformation(
            this ISysLogger logger,
            string message,
            IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            return logger.Log(SysLogLevel.Information, message, null, context);
        }

        /// <summary>
        /// Debug is severity 7, the least severe level. These helpers never check IsEnabled, so
        /// callers building costly messages can check IsEnabled(SysLogLevel.Debug) first.
        /// </summary>
        public static string LogDebug(this ISysLogger logger,
                                      string message,
                                      Exception exception,
                                      IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            return logger.Log(SysLogLevel.Debug, message, exception, context);
        }

        public static string LogDebug(this ISysLogger logger,
                                      string message,
                                      IEnumerable<KeyValuePair<string, string>>? context = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            return logger.Log(SysLogLevel.Debug, message, null, context);
        }
    }
}

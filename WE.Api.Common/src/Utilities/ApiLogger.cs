/*
 * Records API calls as log entries. The timed Write overloads run a delegate, mark the entry Ok or
 * Error, merge in properties taken from the result or the exception, and hand the entry to ApiLog.
 * If ApiLog fails, the failure becomes a syslog warning that carries the entry's fields, and
 * nothing is thrown back to the caller. Merge is where entry properties are combined, and it keeps
 * the first property for each key, ignoring case. Error properties default to GetProperties, which
 * reads ids from a CommonException or a WCF fault contract and otherwise falls back to the
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.ServiceModel;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.ServiceModel.V2;
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Log;

namespace WE.Api.Common.Utilities
{
    public static class ApiLogger
    {
        /// <summary>
        /// Converts value with ToString, so a null value becomes a null string, which
        /// excludeEmptyValues then skips.
        /// </summary>
        public static void AddProperty(ICollection<ApiLogEntryProperty> properties, string key, object value, bool excludeEmptyValues = false)
        {
            AddProperty(properties, key, value?.ToString(), excludeEmptyValues);
        }

        /// <summary>
        /// Uses the same null-to-null conversion as AddProperty, but does not check the key.
        /// </summary>
        public static ApiLogEntryProperty CreateProperty(string key, object value)
        {
            return CreateProperty(key, value?.ToString());
        }

        public static IEnumerable<ApiLogEntryProperty> Merge(
            IEnumerable<ApiLogEntryProperty> properties,
            IEnumerable<ApiLogEntryProperty> additionalProperties = null)
        {
            // Union drops repeats under the property type's equality and nulls are removed.
            // GroupBy then keeps the first item for each key, ignoring case. Union yields
            // properties before additionalProperties, so existing values win: {Id=1} merged with
            // {id=2, X=3} gives {Id=1, X=3}. The result is a deferred query, evaluated when
            // enumerated.
            return
                (properties ?? Enumerable.Empty<ApiLogEntryProperty>()).Union(
                    additionalProperties ?? Enumerable.Empty<ApiLogEntryProperty>())
                    .Where(x => x != null)
                    .GroupBy(x => x.Key, StringComparer.OrdinalIgnoreCase)
                    .Select(x => x.First());
        }

        public static void Write(ApiLogEntry logEntry)
        {
            if (logEntry == null)
            {
                return;
            }

            // An exception from ApiLog.Write is not rethrown; it is reported through WriteToSyslog
            // along with the entry's fields.
            try
            {
                ApiLog.Write(logEntry);
            }
            catch (Exception ex)
            {
                WriteToSyslog("Failed to write to the API log.", logEntry, ex);
            }
        }

        public static T Write<T>(
            Func<T> func,
            ApiLogEntry logEntry,
            Func<Exception, IEnumerable<ApiLogEntryProperty>> errorPropertiesProvider = null)
        {
            // Passes null as okPropertiesProvider to the four-argument overload, so successful
            // calls add no result-based properties.
            return Write(func, logEntry, null, errorPropertiesProvider);
        }

        public static T Write<T>(
            Func<T> func,
            ApiLogEntry logEntry,
            Func<T, IEnumerable<ApiLogEntryProperty>> okPropertiesProvider = null,
            Func<Exception, IEnumerable<ApiLogEntryProperty>> errorPropertiesProvider = null)
        {
            if (func == null)
            {
                throw new ArgumentNullException("func");
            }

            if (logEntry == null)
            {
                throw new ArgumentNullException("logEntry");
            }

            var result = default(T);
            Exception exception = null;
            ApiLogEntryStatus status;
            var additionalProperties = new List<ApiLogEntryProperty>();
            var startTime = DateTime.UtcNow;
            DateTime endTime;

            try
            {
                result = func();
                // endTime is taken before okPropertiesProvider runs, so Duration leaves out the
                // provider's time.
                endTime = DateTime.UtcNow;
                status = ApiLogEntryStatus.Ok;
                // If okPropertiesProvider throws, control moves to the catch below: the call is
                // logged as Error and that exception is rethrown even though func returned.
                additionalProperties.AddRange(okPropertiesProvider?.Invoke(result) ?? Enumerable.Empty<ApiLogEntryProperty>());
            }
            catch (Exception ex)
            {
                endTime = DateTime.UtcNow;
                exception = ex;
                status = ApiLogEntryStatus.Error;
                // errorPropertiesProvider replaces GetProperties rather than adding to it, and a
                // null result from either adds nothing. If the provider itself throws, that
                // exception leaves this method and no entry is written.
                additionalProperties.AddRange((errorPropertiesProvider ?? GetProperties)(ex) ?? Enumerable.Empty<ApiLogEntryProperty>());
            }

            logEntry.StartTime = startTime;
            logEntry.Duration = endTime - startTime;
            logEntry.Status = status;
            // Properties already on the entry take precedence over the ones gathered here when
            // keys match.
            logEntry.Properties = Merge(logEntry.Properties, additionalProperties);

            // The entry is written before any rethrow, so failed calls are logged as well.
            Write(logEntry);

            if (exception != null)
            {
                // Rethrows the original exception with its original stack trace; result is reached
                // only on success.
                ExceptionDispatchInfo.Capture(exception).Throw();
            }

            return result;
        }

        public static T Write<T>(
            Func<T> func,
            Func<ApiLogEntry> logEntryProvider,
            Func<Exception, IEnumerable<ApiLogEntryProperty>> errorPropertiesProvider = null)
        {
            if (logEntryProvider == null)
            {
                throw new ArgumentNullException("logEntryProvider");
            }

            // logEntryProvider runs once, before func and before timing starts. A null entry from
            // it makes the inner Write throw ArgumentNullException.
            return Write(func, logEntryProvider(), errorPropertiesProvider);
        }

        private static void AddInformation(ISysLogBase log, string key, string value)
        {
            // Entries with an empty key are dropped instead of being passed to the syslog.
            if (log == null || string.IsNullOrEmpty(key))
            {
                return;
            }

            log.AddInformation(key, value);
        }

        private static void AddProperty(
            ICollection<ApiLogEntryProperty> properties,
            string key,
            string value,
            bool excludeEmptyValues = false)
        {
            // Adds nothing for a null collection or an empty key. When excludeEmptyValues is set,
            // it also adds nothing for a null or empty value.
            if (properties == null || string.IsNullOrEmpty(key) || (excludeEmptyValues && string.IsNullOrEmpty(value)))
            {
                return;
            }

            properties.Add(CreateProperty(key, value));
        }

        private static ApiLogEntryProperty CreateProperty(string key, string value)
        {
            return new ApiLogEntryProperty { Key = key, Value = value };
        }

        private static FaultContract GetFaultContract(Exception exception)
        {
            if (exception == null)
            {
                return null;
            }

            var type = exception.GetType();

            // Only a runtime type that is itself a constructed FaultException<T> qualifies. Detail
            // is read dynamically because T is not known here, and a detail that is not a
            // FaultContract yields null.
            if (!type.IsGenericType || (type.GetGenericTypeDefinition() != typeof(FaultException<>)))
            {
                return null;
            }

            return ((dynamic)exception).Detail as FaultContract;
        }

        private static IEnumerable<ApiLogEntryProperty> GetProperties(Exception exception)
        {
            if (exception == null)
            {
                return Enumerable.Empty<ApiLogEntryProperty>();
            }

            var cex = exception as CommonException;

            // Sources are tried in order: CommonException ids with its message, then
            // fault-contract fields, then the message alone.
            if (cex != null)
            {
                return new[]
                {
                    CreateProperty("ErrorId", cex.ErrorId),
                    CreateProperty("ErrorMessage", exception.Message),
                    CreateProperty("CorrelationId", cex.CorrelationId)
                };
            }

            var fc = GetFaultContract(exception);

            if (fc != null)
            {
                return new[]
                {
                    CreateProperty("ErrorId", fc.ErrorId),
                    CreateProperty("ErrorMessage", fc.ErrorMessage),
                    CreateProperty("CorrelationId", fc.CorrelationId)
                };
            }

            return new[] { CreateProperty("ErrorMessage", exception.Message) };
        }

        private static void WriteToSyslog(string text, ApiLogEntry logEntry, Exception ex)
        {
            ConfigurationDomain domain;

            // An unknown DomainId falls back to the system domain, so the warning can still be
            // reported.
            if (!ConfigurationManager.TryGetDomain(logEntry.DomainId, out domain))
            {
                domain = ConfigurationManager.SystemDomain;
            }

            var syslog = new SysLog(ConfigurationManager.ApplicationKey, domain);
            AddInformation(syslog, "DomainId", logEntry.DomainId);
            AddInformation(syslog, "Source", logEntry.Source.ToString());
            AddInformation(syslog, "Consumer", logEntry.Consumer);
            AddInformation(syslog, "Provider", logEntry.Provider);
            AddInformation(syslog, "Api", logEntry.Api);
            AddInformation(syslog, "Method", logEntry.Method);
            // The round-trip "o" format keeps the full timestamp together with its kind.
            AddInformation(syslog, "StartTime", logEntry.StartTime.ToString("o"));
            AddInformation(syslog, "Duration", logEntry.Duration.ToString());
            AddInformation(syslog, "Status", logEntry.Status.ToString());
            // Entry properties follow the fixed fields; any with empty keys are skipped by
            // AddInformation.
            logEntry.Properties?.ForEach(x => AddInformation(syslog, x.Key, x.Value));
            syslog.ReportWarning(text, ex);
        }
    }
}

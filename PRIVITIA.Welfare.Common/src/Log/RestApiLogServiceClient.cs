/*
 * Talks to the log service's REST API to write API log entries and to run the administrative
 * archive and delete operations, and acts as its own channel for both contracts. Each call builds
 * its URL from a base address plus a fixed API path and optional query values, sends a POST and
 * checks the status code. The base address is either passed in or read from the current domain's
 * configuration. Entries are sent as JSON through a surrogate that turns TimeSpan durations into
 * fixed-format strings. The administrative calls send no body and read back a single JSON integer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;
using PRIVITIA.Welfare.Common.Net;

namespace PRIVITIA.Welfare.Common.Log {
    /// <summary>
    /// Implements each contract directly, so both Channel properties return this same instance
    /// rather than a separate proxy.
    /// </summary>
    class RestApiLogServiceClient : IWcfClient<IApiLog>,
                                    IApiLog,
                                    IWcfClient<IApiLogAdministration>,
                                    IApiLogAdministration {
        const string MetaAddressKey = "log_service";

        /// <summary>
        /// Never null, because the constructor substitutes a new ExecutionContext; its
        /// CurrentDomain selects the configuration reader and names the domain in the missing-key
        /// error.
        /// </summary>
        readonly IExecutionContext _context;
        /// <summary>
        /// When set, this base URI replaces the configuration lookup entirely; when null, the
        /// configuration is read again on every call, with no caching.
        /// </summary>
        readonly Uri _logServiceUri;

        IApiLog IWcfClient<IApiLog>.Channel => this;
        IApiLogAdministration IWcfClient<IApiLogAdministration>.Channel => this;

        public RestApiLogServiceClient(IExecutionContext context)
            : this(context, null) {
        }

        public RestApiLogServiceClient(IExecutionContext context, Uri logServiceUri) {
            _context = context ?? new ExecutionContext();
            _logServiceUri = logServiceUri;
        }

        public void Dispose() {
            // nothing to release
        }

        /// <summary>
        /// Serializes the entries as one JSON array into the body of a POST to api/apilog/v1/items
        /// and treats 200 or 204 as success.
        /// </summary>
        public void Write(IEnumerable<ApiLogEntry> logEntries) {
            var uri = GetLogServiceUri("api/apilog/v1/items");
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = "application/json";
            // Traces the HTTP method and the full target URI before the body is sent.
            Trace.WriteLine(string.Format("[{0}] {1}: {2}", GetType().Name, request.Method, uri));

            var serializer = GetSerializer<IEnumerable<ApiLogEntry>>();
            // The body must be written and its stream closed before GetResponse sends the request.
            using (var stream = request.GetRequestStream()) {
                serializer.WriteObject(stream, logEntries);
            }
            // HttpWebRequest already throws WebException for error statuses, so this check rejects
            // the other non-error codes besides 200 and 204, such as 201.
            using (var response = (HttpWebResponse)request.GetResponse()) {
                if (!(response.StatusCode.Equals(HttpStatusCode.OK) ||
                      response.StatusCode.Equals(HttpStatusCode.NoContent)))
                    throw new Exception(string.Format("Failed to log api logs. Status code: {0}", response.StatusCode));
            }
        }

        /// <summary>
        /// Asks the service to archive entries older than the given time and returns the integer in
        /// the response body. The time goes in a query parameter in round-trip O format, so
        /// fractional seconds and the offset or kind survive.
        /// </summary>
        public int Archive(DateTime olderThan) {
            var uri = GetLogServiceUri(
                "api/apilog/administration/v1/archive",
                new KeyValuePair<string, string>("olderThan", olderThan.ToString("O")));
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = "application/json";
            // No body is written, so the POST declares a content length of zero.
            request.ContentLength = 0;

            using (var response = (HttpWebResponse)request.GetResponse()) {
                // Only 200 is accepted here, unlike Write, because a body holding the result is
                // expected.
                if (!response.StatusCode.Equals(HttpStatusCode.OK))
                    throw new Exception(string.Format("Failed to archive api logs. Status code: {0}", response.StatusCode));

                using (var stream = response.GetResponseStream()) {
                    // The response body is a bare JSON number, which is read into an int.
                    var serializer = new DataContractJsonSerializer(typeof(int));
                    return (int)serializer.ReadObject(stream);
                }
            }
        }

        /// <summary>
        /// Follows the same request pattern as Archive, against the delete endpoint.
        /// </summary>
        public int Delete(DateTime olderThan) {
            var uri = GetLogServiceUri(
                "api/apilog/administration/v1/delete",
                new KeyValuePair<string, string>("olderThan", olderThan.ToString("O")));
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = "application/json";
            request.ContentLength = 0;

            using (var response = (HttpWebResponse)request.GetResponse()) {
                if (!response.StatusCode.Equals(HttpStatusCode.OK))
                    throw new Exception(string.Format("Failed to archive api logs. Status code: {0}", response.StatusCode));

                using (var stream = response.GetResponseStream()) {
                    var serializer = new DataContractJsonSerializer(typeof(int));
                    return (int)serializer.ReadObject(stream);
                }
            }
        }

        /// <summary>
        /// Follows the same request pattern as Archive, against the deletearchive endpoint.
        /// </summary>
        public int DeleteArchive(DateTime olderThan) {
            var uri = GetLogServiceUri(
                "api/apilog/administration/v1/deletearchive",
                new KeyValuePair<string, string>("olderThan", olderThan.ToString("O")));
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = "application/json";
            request.ContentLength = 0;

            using (var response = (HttpWebResponse)request.GetResponse()) {
                if (!response.StatusCode.Equals(HttpStatusCode.OK))
                    throw new Exception(string.Format("Failed to archive api logs. Status code: {0}", response.StatusCode));

                using (var stream = response.GetResponseStream()) {
                    var serializer = new DataContractJsonSerializer(typeof(int));
                    return (int)serializer.ReadObject(stream);
                }
            }
        }

        /// <summary>
        /// Appends apiPath to the base path with exactly one slash between them: base path /logs
        /// gives /logs/api/apilog/v1/items, and base path / gives /api/apilog/v1/items. Query
        /// values are merged into any query already on the base URI, and a value for the same key
        /// is overwritten.
        /// </summary>
        private Uri GetLogServiceUri(string apiPath, params KeyValuePair<string, string>[] queryParams) {
            var uriBuilder = new UriBuilder(GetLogServiceUri());
            uriBuilder.Path = uriBuilder.Path.EndsWith('/') ? uriBuilder.Path + apiPath : $"{uriBuilder.Path}/{apiPath}";

            if (queryParams.Length > 0) {
                var query = HttpUtility.ParseQueryString(uriBuilder.Query);
                foreach (var param in queryParams) query[param.Key] = param.Value;
                // The collection from ParseQueryString URL-encodes on ToString, so a '+' in an
                // O-format offset becomes %2b instead of being read back as a space.
                uriBuilder.Query = query.ToString();
            }

            return uriBuilder.Uri;
        }

        /// <summary>
        /// Prefers the constructor's URI. Otherwise the boolean from TryReadUri is ignored, and a
        /// null out value signals a missing or malformed entry, which is raised as an
        /// ApplicationException naming the key and the domain.
        /// </summary>
        private Uri GetLogServiceUri() {
            if (_logServiceUri != null)
                return _logServiceUri;

            ConfigurationManager.GetReader(_context.CurrentDomain).TryReadUri("mak://" + MetaAddressKey, out Uri logServiceUri);
            if (logServiceUri == null)
                throw new ApplicationException(
                    "The meta address key '" + MetaAddressKey + "' is missing or incorrect " +
                    "for domain '" + _context.CurrentDomain.DomainId + "'.");
            return logServiceUri;
        }

        /// <summary>
        /// Builds a fresh serializer on each call. It uses the surrogate for the log types and the
        /// o format, so DateTime values are written as ISO 8601 round-trip strings instead of the
        /// default /Date(...)/ form.
        /// </summary>
        private static DataContractJsonSerializer GetSerializer<T>() {
            return new DataContractJsonSerializer(typeof(T), new DataContractJsonSerializerSettings {
                DataContractSurrogate = new LogRestJsonSerializerSurrogate(),
                DateTimeFormat = new DateTimeFormat("o"),
            });
        }

        /// <summary>
        /// ApiLogFilterSurrogate, ApiLogEntrySurrogate 클래는 데이터계약법(DCS)를 충족 시키기 위해서
        /// 원본 객체를 수정하지 않고 사용 하기 위해 만든 중간 객체로써 데이터계약법(DCS)을 충족 하지 않는 객체는
        /// 꼭 필요하지 않더라도 데이터계약법을 충족 하는 중간 객체가 필요하다.
        /// &lt;example>
        /// // 데이터계약법(DCS)에 의거 &lt;see cref="ApiLogFilterSurrogate"/> 또는
        /// &lt;see cref="ApiLogEntrySurrogate"/>가 사용 되지 않고 &lt;see cref="ApiLogFilter"/> 또는
        /// &lt;see cref="ApiLogEntry"/>가 사용되면 잘못된 serializer로 처리되어 원본 데이터 타입으로
        /// deserialize 할 수 없으며 데이터 손실이 일어난다.
        /// &lt;/example>
        /// </summary>
        public class LogRestJsonSerializerSurrogate
            : IDataContractSurrogate {

            /// <summary>
            /// The schema export hooks are not implemented and throw NotSupportedException if
            /// invoked; only the type-mapping and object-conversion members below do any work.
            /// </summary>
            public object GetCustomDataToExport(System.Reflection.MemberInfo memberInfo, Type dataContractType) { throw new NotSupportedException(); }
            public object GetCustomDataToExport(Type clrType, Type dataContractType) { throw new NotSupportedException(); }

            /// <summary>
            /// Maps ApiLogEntry and ApiLogFilter, including any subclass through IsAssignableFrom,
            /// to their surrogate contracts; every other type keeps its own contract.
            /// </summary>
            public Type GetDataContractType(Type type) {
                if (typeof(ApiLogEntry).IsAssignableFrom(type)) return typeof(ApiLogEntrySurrogate);
                else if (typeof(ApiLogFilter).IsAssignableFrom(type)) return typeof(ApiLogFilterSurrogate);
                return type;
            }

            /// <summary>
            /// Turns surrogates read from JSON back into the service types. A browse result is
            /// rebuilt by converting each nested entry, and any other object is returned unchanged.
            /// </summary>
            public object GetDeserializedObject(object obj, Type targetType) {
                if (obj is ApiLogEntrySurrogate log) return log.ToApiLogEntry();
                if (obj is ApiLogFilterSurrogate filter) return filter.ToApiLogFilter();
                if (obj is ApiLogBrowseResultSurrogate browseResult) {
                    var logEntries = new List<ApiLogEntry>();
                    foreach (var logEntryJson in browseResult.LogEntries)
                        logEntries.Add(logEntryJson.ToApiLogEntry());
                    return new ApiLogBrowseResult {
                        Count = browseResult.Count,
                        Offset = browseResult.Offset,
                        TotalCount = browseResult.TotalCount,
                        LogEntries = logEntries
                    };
                }
                return obj;
            }

            /// <summary>
            /// No extra types are registered for this surrogate.
            /// </summary>
            public void GetKnownCustomDataTypes(System.Collections.ObjectModel.Collection<Type> customDataTypes) { }

            /// <summary>
            /// Works as the inverse of GetDeserializedObject: service objects are replaced with
            /// surrogates just before they are written, and each entry of a browse result is
            /// converted.
            /// </summary>
            public object GetObjectToSerialize(object obj, Type targetType) {
                if (obj is ApiLogEntry logEntry) return ApiLogEntrySurrogate.FromApiLogEntry(logEntry);
                if (obj is ApiLogFilter logFilter) return ApiLogFilterSurrogate.FromApiLogFilter(logFilter);
                if (obj is ApiLogBrowseResult browseResult) {
                    var logEntries = new List<ApiLogEntrySurrogate>();
                    foreach (var logEntry4Json in browseResult.LogEntries)
                        logEntries.Add(ApiLogEntrySurrogate.FromApiLogEntry(logEntry4Json));
                    return new ApiLogBrowseResultSurrogate {
                        Count = browseResult.Count,
                        Offset = browseResult.Offset,
                        TotalCount = browseResult.TotalCount,
                        LogEntries = logEntries
                    };
                }
                return obj;
            }

            /// <summary>
            /// The import-side hooks are also unsupported.
            /// </summary>
            public Type GetReferencedTypeOnImport(string typeName, string typeNamespace, object customData) { throw new NotSupportedException(); }
            public System.CodeDom.CodeTypeDeclaration ProcessImportedType(System.CodeDom.CodeTypeDeclaration typeDeclaration, System.CodeDom.CodeCompileUnit compileUnit) { throw new NotSupportedException(); }
        }

        /// <summary>
        /// All three surrogates share this data contract namespace; the paging numbers are copied
        /// unchanged in both directions.
        /// </summary>
        [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
        public class ApiLogBrowseResultSurrogate {
            [DataMember] public int Offset { get; set; }
            [DataMember] public int Count { get; set; }
            [DataMember] public int TotalCount { get; set; }
            /// <summary>
            /// Holds entry surrogates, so nested entries also carry string durations.
            /// </summary>
            [DataMember] public IEnumerable<ApiLogEntrySurrogate> LogEntries { get; set; }
        }

        /// <summary>
        /// Mirrors ApiLogEntry member for member, except that Duration travels as a formatted
        /// string.
        /// </summary>
        [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
        public class ApiLogEntrySurrogate {
            /// <summary>
            /// Uses two-digit hours, minutes, seconds and seven fraction digits; for example 1.5
            /// seconds is written as 00:00:01.5000000 and parses back exactly.
            /// </summary>
            const string TimespanFormatString = @"hh\:mm\:ss\.fffffff";

            [DataMember] public int Id { get; set; }

            [DataMember] public string DomainId { get; set; }

            [DataMember] public ApiLogEntrySource Source { get; set; }

            [DataMember] public string Consumer { get; set; }

            [DataMember] public string Provider { get; set; }

            [DataMember] public string Api { get; set; }

            [DataMember] public string Method { get; set; }

            [DataMember] public DateTime StartTime { get; set; }

            [DataMember] public string Duration { get; set; }

            [DataMember] public ApiLogEntryStatus Status { get; set; }

            [DataMember] public IEnumerable<ApiLogEntryProperty> Properties { get; set; }

            /// <summary>
            /// Copies each field, formats Duration with TimespanFormatString and assigns Properties
            /// as is.
            /// </summary>
            public static ApiLogEntrySurrogate FromApiLogEntry(ApiLogEntry surrogate) {
                return new ApiLogEntrySurrogate {
                    Id = surrogate.Id,
                    DomainId = surrogate.DomainId,
                    Source = surrogate.Source,
                    Consumer = surrogate.Consumer,
                    Provider = surrogate.Provider,
                    Api = surrogate.Api,
                    Method = surrogate.Method,
                    StartTime = surrogate.StartTime,
                    Duration = surrogate.Duration.ToString(TimespanFormatString),
                    Status = surrogate.Status,
                    Properties = surrogate.Properties,
                };
            }

            public ApiLogEntry ToApiLogEntry() {
                // A null, empty or malformed Duration yields TimeSpan.Zero instead of throwing.
                if (TimeSpan.TryParseExact(Duration, TimespanFormatString, null, out var duration) == false)
                    duration = new TimeSpan();
                return new ApiLogEntry {
                    Id = Id,
                    DomainId = DomainId,
                    Source = Source,
                    Consumer = Consumer,
                    Provider = Provider,
                    Api = Api,
                    Method = Method,
                    StartTime = StartTime,
                    Duration = duration,
                    Status = Status,
                    Properties = Properties,
                };
            }
        }

        /// <summary>
        /// Mirrors ApiLogFilter, with its optional duration bounds carried as formatted strings.
        /// </summary>
        [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
        public class ApiLogFilterSurrogate {
            const string TimespanFormatString = @"hh\:mm\:ss\.fffffff";

            [DataMember] public string DomainId { get; set; }

            [DataMember] public ApiLogEntrySource? Source { get; set; }

            [DataMember] public string Consumer { get; set; }

            [DataMember] public string Provider { get; set; }

            [DataMember] public string Api { get; set; }

            [DataMember] public string Method { get; set; }

            [DataMember] public DateTime? StartTimeFrom { get; set; }

            [DataMember] public DateTime? StartTimeTo { get; set; }

            [DataMember] public string DurationLongerThan { get; set; }

            [DataMember] public string DurationShorterThan { get; set; }

            [DataMember] public ApiLogEntryStatus? Status { get; set; }

            [DataMember] public IEnumerable<ApiLogEntryProperty> Properties { get; set; }

            /// <summary>
            /// A null bound stays null in the JSON; a bound that is present is formatted the same
            /// way as entry durations.
            /// </summary>
            public static ApiLogFilterSurrogate FromApiLogFilter(ApiLogFilter filter) {
                return new ApiLogFilterSurrogate {
                    DomainId = filter.DomainId,
                    Source = filter.Source,
                    Consumer = filter.Consumer,
                    Provider = filter.Provider,
                    Api = filter.Api,
                    Method = filter.Method,
                    StartTimeFrom = filter.StartTimeFrom,
                    StartTimeTo = filter.StartTimeTo,
                    DurationLongerThan = filter.DurationLongerThan == null
                        ? (string) null
                        : filter.DurationLongerThan.Value.ToString(TimespanFormatString),
                    DurationShorterThan = filter.DurationShorterThan == null
                        ? (string) null
                        : filter.DurationShorterThan.Value.ToString(TimespanFormatString),
                    Status = filter.Status,
                    Properties = filter.Properties,
                };
            }

            /// <summary>
            /// A bound that is null or fails to parse becomes TimeSpan.Zero rather than null, so a
            /// filter sent without duration bounds comes back with both bounds set to zero.
            /// </summary>
            public ApiLogFilter ToApiLogFilter() {
                if (TimeSpan.TryParseExact(DurationShorterThan, TimespanFormatString, null, out var durationShorterThan) == false)
                    durationShorterThan = new TimeSpan();
                if (TimeSpan.TryParseExact(DurationLongerThan, TimespanFormatString, null, out var durationLongerThan) == false)
                    durationLongerThan = new TimeSpan();
                return new ApiLogFilter {
                    DomainId = DomainId,
                    Source = Source,
                    Consumer = Consumer,
                    Provider = Provider,
                    Api = Api,
                    Method = Method,
                    StartTimeFrom = StartTimeFrom,
                    StartTimeTo = StartTimeTo,
                    DurationLongerThan = durationLongerThan,
                    DurationShorterThan = durationShorterThan,
                    Status = Status,
                    Properties = Properties,
                };
            }
        }
    }
}

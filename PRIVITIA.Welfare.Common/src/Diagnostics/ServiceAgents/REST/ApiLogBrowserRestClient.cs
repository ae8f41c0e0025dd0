/*
 * Queries a log service over HTTP for API log entries, their total count, a single entry by id,
 * and the options available for filtering. Each query gets an authenticated request from the base
 * class's CreateBrowseRequest, sends it through the injected IHttpWebProxy, and reads the JSON
 * reply into the expected contract type with DataContractJsonSerializer. Queries that take a
 * filter go out as POST with the filter serialized in the body. The by-id and filter-options
 * queries go out as GET with only query-string values. Browse, BrowseCount and GetById forward to
 * the longer-named methods, and Channel returns this same instance, so both interfaces share one
 * code path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;
using static PRIVITIA.Welfare.Common.Log.RestApiLogServiceClient;

namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST
{
    /// <summary>
    /// Implementation of the wcf non-duplex client proxy
    /// </summary>
    public class ApiLogBrowserRestClient : BaseAuthenticatedRestClient, IApiLogBrowserRestClient
    {
        /// <summary>
        /// Base address of the log service that every endpoint path is joined onto, so a base path
        /// "/log" leads to "/log/api/apilog/browse/v1/entries".
        /// </summary>
        private readonly Uri _sysLogUri;

        /// <summary>
        /// Performs the actual send for every query; the second constructor stores whatever
        /// implementation it is given.
        /// </summary>
        private readonly IHttpWebProxy _webProxy;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiLogBrowserRestClient" /> class.
        /// </summary>
        /// <param name="sysLogUri"></param>
        /// <param name="authorizationContext"></param>
        /// <param name="executionContext"></param>
        public ApiLogBrowserRestClient(Uri sysLogUri, string authorizationContext, IExecutionContext executionContext)
            : this(sysLogUri, new AuthDataFactory(authorizationContext, executionContext), new HttpWebProxy())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiLogBrowserRestClient" /> class.
        /// </summary>
        /// <param name="sysLogUri"></param>
        /// <param name="authDataFactory"></param>
        /// <param name="webProxy"></param>
        /// <param name="webRequestWrapper"></param>
        public ApiLogBrowserRestClient(Uri sysLogUri, IAuthDataFactory authDataFactory, IHttpWebProxy webProxy, IWebRequestWrapper webRequestWrapper = null)
            : base(authDataFactory, webRequestWrapper)
        {
            // Stored as given, with no checks here; a null base address only fails later, when the
            // first request is built from it.
            _sysLogUri = sysLogUri;
            // Unlike SysLogBrowserRestClient, no default is substituted when this is null, so a
            // proxy has to be supplied.
            _webProxy = webProxy;
        }

        /// <summary>
        /// Sends the filter as the JSON body and the paging values in the query string; with
        /// includeProperties true, offset 20 and count 10 the query ends
        /// "includeProperties=True&amp;offset=20&amp;count=10", after FromApplication.
        /// </summary>
        public ApiLogBrowseResult BrowseApiLogEntries(ApiLogFilter filter, bool includeProperties, int offset, int count)
        {
            var request = CreateBrowseRequest(_sysLogUri, "api/apilog/browse/v1/entries", filter, new Dictionary<string, string>()
                {
                    {"includeProperties", includeProperties.ToString()},
                    {"offset", offset.ToString()},
                    {"count", count.ToString()}
                });

            // Both the response and its stream are disposed when reading ends, even if
            // deserialization throws; with the default HttpWebProxy an error status surfaces as a
            // WebException before any parsing.
            using (var response = _webProxy.GetHttpWebResponse(request))
            using (var responseStream = response.GetResponseStream())
            {
                // Entries are read with the same surrogate and round-trip "o" date format that the
                // base class uses when it writes request bodies.
                var jsonSerializerSettings = new DataContractJsonSerializerSettings()
                {
                    DataContractSurrogate = new LogRestJsonSerializerSurrogate(),
                    DateTimeFormat = new System.Runtime.Serialization.DateTimeFormat("o")
                };

                var serializer = new DataContractJsonSerializer(typeof(ApiLogBrowseResult), jsonSerializerSettings);

                // A body that does not fit ApiLogBrowseResult makes ReadObject throw a
                // SerializationException rather than return a partial result.
                return (ApiLogBrowseResult)serializer.ReadObject(responseStream);
            }
        }

        /// <summary>
        /// Sent as GET with no body; id 42 gives a query of
        /// "FromApplication=&lt;key&gt;&amp;id=42".
        /// </summary>
        public ApiLogEntry GetApiLogEntryById(int apiLogId)
        {
            var request = CreateBrowseRequest(_sysLogUri, "api/apilog/browse/v1/entrybyid", new Dictionary<string, string>()
                {
                    {"id", apiLogId.ToString()}
                });

            using (var response = _webProxy.GetHttpWebResponse(request))
            using (var responseStream = response.GetResponseStream())
            {
                var jsonSerializerSettings = new DataContractJsonSerializerSettings()
                {
                    DataContractSurrogate = new LogRestJsonSerializerSurrogate(),
                    DateTimeFormat = new System.Runtime.Serialization.DateTimeFormat("o")
                };

                var serializer = new DataContractJsonSerializer(typeof(ApiLogEntry), jsonSerializerSettings);

                return (ApiLogEntry) serializer.ReadObject(responseStream);
            }
        }

        /// <summary>
        /// The filter goes as a POST body, and the reply is expected to be a bare JSON number, so
        /// no surrogate is configured.
        /// </summary>
        public int BrowseApiLogCount(ApiLogFilter filter)
        {
            var request = CreateBrowseRequest(_sysLogUri, "api/apilog/browse/v1/count", filter);

            using (var response = _webProxy.GetHttpWebResponse(request))
            using (var responseStream = response.GetResponseStream())
            {
                var jsonSerializerSettings = new DataContractJsonSerializerSettings()
                {
                    DateTimeFormat = new System.Runtime.Serialization.DateTimeFormat("o")
                };

                var serializer = new DataContractJsonSerializer(typeof(int), jsonSerializerSettings);

                return (int)serializer.ReadObject(responseStream);
            }
        }

        /// <summary>
        /// Satisfies the shorter IApiLogBrowser member name, reached through Channel, by forwarding
        /// unchanged.
        /// </summary>
        public ApiLogBrowseResult Browse(ApiLogFilter filter, bool includeProperties, int offset, int count)
        {
            return BrowseApiLogEntries(filter, includeProperties, offset, count);
        }

        public int BrowseCount(ApiLogFilter filter)
        {
            return BrowseApiLogCount(filter);
        }

        public ApiLogEntry GetById(int id)
        {
            return GetApiLogEntryById(id);
        }

        /// <summary>
        /// A GET with only the FromApplication value in the query; the reply is read without a
        /// surrogate.
        /// </summary>
        public ApiLogFilterOptions GetFilterOptions()
        {
            var request = CreateBrowseRequest(_sysLogUri, "api/apilog/browse/v1/filteroptions");

            using (var response = _webProxy.GetHttpWebResponse(request))
            using (var responseStream = response.GetResponseStream())
            {
                var jsonSerializerSettings = new DataContractJsonSerializerSettings()
                {
                    DateTimeFormat = new System.Runtime.Serialization.DateTimeFormat("o")
                };

                var serializer = new DataContractJsonSerializer(typeof(ApiLogFilterOptions), jsonSerializerSettings);

                return (ApiLogFilterOptions)serializer.ReadObject(responseStream);
            }
        }

        /// <summary>
        /// Nothing is held between calls: each query disposes its own response and stream.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Hands back this instance, so callers using the proxy-style Channel property run the same
        /// methods.
        /// </summary>
        public IApiLogBrowser Channel
        {
            get { return this; }
        }
    }
}

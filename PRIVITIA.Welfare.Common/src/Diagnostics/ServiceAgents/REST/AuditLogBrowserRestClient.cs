/*
 * Queries a log service over HTTP for audit log items, their count, and the options available for
 * filtering them. Each method builds an authenticated request through the base class's
 * CreateBrowseRequest and sends it with the injected IHttpWebProxy. It then deserializes the JSON
 * reply into the contract type, with dates in round-trip "o" format. Filtered queries go out as
 * POST with the filter as the JSON body, and the filter-options query goes out as GET.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;

namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST
{
    /// <summary>
    /// Implementation of the wcf non-duplex client proxy
    /// </summary>
    public class AuditLogBrowserRestClient : BaseAuthenticatedRestClient, IAuditLogBrowserRestClient
    {
        /// <summary>
        /// Base address that each audit endpoint path is appended to.
        /// </summary>
        private readonly Uri _sysLogUri;

        /// <summary>
        /// Sends the built requests; no default is substituted when null.
        /// </summary>
        private readonly IHttpWebProxy _webProxy;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditLogBrowserRestClient" /> class.
        /// </summary>
        /// <param name="sysLogUri"></param>
        /// <param name="authorizationContext"></param>
        /// <param name="executionContext"></param>
        public AuditLogBrowserRestClient(Uri sysLogUri, string authorizationContext, IExecutionContext executionContext)
            : this(sysLogUri, new AuthDataFactory(authorizationContext, executionContext), new HttpWebProxy())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditLogBrowserRestClient" /> class.
        /// </summary>
        /// <param name="sysLogUri"></param>
        /// <param name="authDataFactory"></param>
        /// <param name="webProxy"></param>
        /// <param name="webRequestWrapper"></param>
        public AuditLogBrowserRestClient(Uri sysLogUri, IAuthDataFactory authDataFactory, IHttpWebProxy webProxy, IWebRequestWrapper webRequestWrapper = null)
            : base(authDataFactory, webRequestWrapper)
        {
            _sysLogUri = sysLogUri;
            _webProxy = webProxy;
        }

        /// <summary>
        /// The filter is sent as the POST body, and paging is sent in the query, so offset 0 and
        /// count 50 add "offset=0&amp;count=50" after FromApplication.
        /// </summary>
        public AuditLogList BrowseAuditLogItems(AuditFilter filter, int offset, int count)
        {
            var request = CreateBrowseRequest(_sysLogUri, "api/auditlog/browse/v1/items", filter, new Dictionary<string, string>()
                {
                    {"offset", offset.ToString()},
                    {"count", count.ToString()}
                });

            // The response and its stream are disposed when the method returns or throws.
            using (var response = _webProxy.GetHttpWebResponse(request))
            using (var responseStream = response.GetResponseStream())
            {
                // Unlike the request body, which the base class always writes with a surrogate,
                // replies here are read without one.
                var jsonSerializerSettings = new DataContractJsonSerializerSettings()
                {
                    DateTimeFormat = new System.Runtime.Serialization.DateTimeFormat("o")
                };

                var serializer = new DataContractJsonSerializer(typeof(AuditLogList), jsonSerializerSettings);

                return (AuditLogList)serializer.ReadObject(responseStream);
            }
        }

        /// <summary>
        /// Posts the same filter shape as BrowseAuditLogItems, but with no paging values; the reply
        /// is a bare JSON integer.
        /// </summary>
        public int BrowseAuditLogCount(AuditFilter filter)
        {
            var request = CreateBrowseRequest(_sysLogUri, "api/auditlog/browse/v1/itemcount", filter);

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
        /// A GET with no extra query values and no body.
        /// </summary>
        public AuditFilterOptions GetFilteroptions()
        {
            var request = CreateBrowseRequest(_sysLogUri, "api/auditlog/browse/v1/filteroptions");

            using (var response = _webProxy.GetHttpWebResponse(request))
            using (var responseStream = response.GetResponseStream())
            {
                var jsonSerializerSettings = new DataContractJsonSerializerSettings()
                {
                    DateTimeFormat = new System.Runtime.Serialization.DateTimeFormat("o")
                };

                var serializer = new DataContractJsonSerializer(typeof(AuditFilterOptions), jsonSerializerSettings);

                return (AuditFilterOptions)serializer.ReadObject(responseStream);
            }
        }
    }
}

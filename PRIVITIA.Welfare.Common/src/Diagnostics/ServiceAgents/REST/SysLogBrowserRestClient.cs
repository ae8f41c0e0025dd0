/*
 * Queries a log service over HTTP for system log domains, search criteria, log items and item
 * details. The chosen version enum becomes the "v1" or "v2" segment of every endpoint path,
 * through VersionString. Each call builds its request with the base class's CreateBrowseRequest,
 * sends it through the IHttpWebProxy, and deserializes the JSON reply. Only BrowseLogItems posts a
 * body; the other calls are GET requests with query values.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization.Json;
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;

namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST
{
    internal static class SyslogBrowserRestClientVersionExtensions
    {
        /// <summary>
        /// Any value other than V2, including V1 and undefined enum values, maps to "v1".
        /// </summary>
        public static string VersionString(this SysLogBrowserRestClientVersion version)
        {
            switch (version)
            {
                case SysLogBrowserRestClientVersion.V2:
                    return "v2";
                default:
                    return "v1";
            }
        }
    }

    public class SysLogBrowserRestClient : BaseAuthenticatedRestClient, ISysLogBrowserRestClient
    {
        private readonly Uri _sysLogUri;
        private readonly IHttpWebProxy _webProxy;
        /// <summary>
        /// Picks the path segment for every endpoint, so V2 gives "api/syslog/browse/v2/domains".
        /// </summary>
        private readonly SysLogBrowserRestClientVersion _version;

        /// <summary>
        /// Initializes a new instance of the <see cref="SysLogBrowserRestClient" /> class.
        /// </summary>
        public SysLogBrowserRestClient(Uri sysLogUri, string authorizationContext = null, IExecutionContext executionContext = null, SysLogBrowserRestClientVersion version = SysLogBrowserRestClientVersion.V1)
            : this(sysLogUri, new AuthDataFactory(authorizationContext, executionContext), new HttpWebProxy(), version)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SysLogBrowserRestClient" /> class.
        /// </summary>
        public SysLogBrowserRestClient(Uri sysLogUri, IAuthDataFactory authDataFactory, IHttpWebProxy webProxy = null, SysLogBrowserRestClientVersion version = SysLogBrowserRestClientVersion.V1, IWebRequestWrapper webRequestWrapper = null)
            : base(authDataFactory, webRequestWrapper)
        {
            _version = version;
            _sysLogUri = sysLogUri;
            _webProxy = webProxy;

            // Unlike the other log clients, this one falls back to the default HTTP sender when
            // none is given.
            if (_webProxy == null)
                _webProxy = new HttpWebProxy();
        }

        /// <summary>
        /// A GET with domainId in the query string.
        /// </summary>
        public SearchCriterias GetSearchCriterias(string domainId)
        {
            var request = CreateBrowseRequest(_sysLogUri, $"api/syslog/browse/{_version.VersionString()}/search-criterias", new Dictionary<string, string>
            {
                { "domainId", domainId }
            });

            using (var response = _webProxy.GetHttpWebResponse(request))
            using (var responseStream = response.GetResponseStream())
            {
                // Read with default settings, with no custom date format.
                var serializer = new DataContractJsonSerializer(typeof(SearchCriterias));

                return (SearchCriterias)serializer.ReadObject(responseStream);
            }
        }

        /// <summary>
        /// A GET with no extra query values; the reply is a JSON array of strings.
        /// </summary>
        public string[] GetDomains()
        {
            var request = CreateBrowseRequest(_sysLogUri, $"api/syslog/browse/{_version.VersionString()}/domains");

            using (var response = _webProxy.GetHttpWebResponse(request))
            using (var responseStream = response.GetResponseStream())
            {
                var serializer = new DataContractJsonSerializer(typeof(string[]));

                return (string[])serializer.ReadObject(responseStream);
            }
        }

        /// <summary>
        /// The filter is POSTed as the JSON body, and item dates are read in round-trip "o" format.
        /// </summary>
        public SysLogItem[] BrowseLogItems(SysLogFilter filter)
        {
            var request = CreateBrowseRequest(_sysLogUri, $"api/syslog/browse/{_version.VersionString()}/logitems", filter);

            using (var response = _webProxy.GetHttpWebResponse(request))
            using (var responseStream = response.GetResponseStream())
            {
                var jsonSerializerSettings = new DataContractJsonSerializerSettings()
                {
                    DateTimeFormat = new System.Runtime.Serialization.DateTimeFormat("o")
                };

                var serializer = new DataContractJsonSerializer(typeof(SysLogItem[]), jsonSerializerSettings);

                return (SysLogItem[])serializer.ReadObject(responseStream);
            }
        }

        /// <summary>
        /// A GET where itemID 7 adds "itemId=7" to the query.
        /// </summary>
        public ItemDetails GetItemDetails(int itemID)
        {
            var request = CreateBrowseRequest(_sysLogUri, $"api/syslog/browse/{_version.VersionString()}/item-details", new Dictionary<string, string>()
            {
                {"itemId", itemID.ToString()}
            });

            using (var response = _webProxy.GetHttpWebResponse(request))
            using (var responseStream = response.GetResponseStream())
            {
                var serializer = new DataContractJsonSerializer(typeof(ItemDetails));

                return (ItemDetails)serializer.ReadObject(responseStream);
            }
        }

        /// <summary>
        /// Uses the same path as BrowseLogItems, but as a GET with correlationId in the query and
        /// no body.
        /// </summary>
        public SysLogItem[] GetLogItemsFromCorrelationId(string correlationId)
        {
            var request = CreateBrowseRequest(_sysLogUri, $"api/syslog/browse/{_version.VersionString()}/logitems", new Dictionary<string, string>()
            {
                {"correlationId", correlationId}
            });

            using (var response = _webProxy.GetHttpWebResponse(request))
            using (var responseStream = response.GetResponseStream())
            {
                var jsonSerializerSettings = new DataContractJsonSerializerSettings()
                {
                    DateTimeFormat = new System.Runtime.Serialization.DateTimeFormat("o")
                };

                var serializer = new DataContractJsonSerializer(typeof(SysLogItem[]), jsonSerializerSettings);

                return (SysLogItem[])serializer.ReadObject(responseStream);
            }
        }
    }
}

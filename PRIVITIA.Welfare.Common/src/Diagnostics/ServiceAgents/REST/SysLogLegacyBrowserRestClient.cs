/*
 * Reads log data from the legacy browse API over HttpWebRequest and deserializes the JSON
 * responses with DataContractJsonSerializer. Every public method builds its request through
 * CreateBrowseRequest. That method appends api/syslog-legacy/browse/v1/ and an operation name to
 * the base URI and adds a FromApplication query value from the configured application key. Each
 * public method then reads and disposes the response within the same call. GET requests carry
 * extra values as query parameters, while the generic overload sends a POST with a JSON body.
 * Error statuses surface as WebException from GetResponse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web;

using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST
{
    // Inside the namespace, so that it is found before the namespace PRIVITIA.Welfare.Common.Contracts.
    using Contracts = PRIVITIA.Welfare.Common.Contracts.LogService.V1;

    /// <summary>
    /// REST Implementation of the SysLog Browser API.
    /// </summary>
    public class SysLogLegacyBrowserRestClient
    {
        /// <summary>
        /// Base address of the log service; any path it already has is kept, and the browse API
        /// path is appended after it.
        /// </summary>
        private readonly Uri _sysLogUri;

        /// <summary>
        /// The URI is stored without a check; a null value fails only when the first request
        /// creates its UriBuilder.
        /// </summary>
        public SysLogLegacyBrowserRestClient(Uri sysLogUri)
        {
            _sysLogUri = sysLogUri;
        }

        /// <summary>
        /// Returns the list of <see cref="Domain">Domains</see>.
        /// </summary>
        /// <returns></returns>
        public List<string> BrowseDomains()
        {
            using (var httpResponse = (HttpWebResponse)CreateBrowseRequest("domains").GetResponse())
            using (var stream = httpResponse.GetResponseStream())
            {
                // A new serializer is created for each call, and a JSON null body yields null.
                return new DataContractJsonSerializer(typeof(List<string>)).ReadObject(stream) as List<string>;
            }
        }

        /// <summary>
        /// Returns the list of <see cref="Host">Hosts</see>.
        /// </summary>
        /// <returns></returns>
        public List<string> BrowseHosts()
        {
            using (var httpResponse = (HttpWebResponse)CreateBrowseRequest("hosts").GetResponse())
            using (var stream = httpResponse.GetResponseStream())
            {
                return new DataContractJsonSerializer(typeof(List<string>)).ReadObject(stream) as List<string>;
            }
        }

        /// <summary>
        /// Returns the list of <see cref="LogLevel">LogLevels</see>.
        /// </summary>
        /// <returns></returns>
        public List<Contracts.SysLogLevel> BrowseLogLevels()
        {
            using (var httpResponse = (HttpWebResponse)CreateBrowseRequest("loglevels").GetResponse())
            using (var stream = httpResponse.GetResponseStream())
            {
                // Level names arrive as strings and are parsed by name into the contract enum. A
                // JSON null body makes Select throw, and an unknown name makes Enum.Parse throw.
                return (new DataContractJsonSerializer(typeof(List<string>)).ReadObject(stream) as List<string>).
                    Select(MapLogLevel).
                    ToList();
            }
        }

        /// <summary>
        /// Enum.Parse here is case-sensitive and also accepts numeric strings, so a value such as 3
        /// is cast even when no member has that value.
        /// </summary>
        private Contracts.SysLogLevel MapLogLevel(string arg)
        {
            return (Contracts.SysLogLevel)Enum.Parse(typeof(Contracts.SysLogLevel), arg);
        }

        /// <summary>
        /// Returns the list of <see cref="Source">Sources</see>.
        /// </summary>
        /// <returns></returns>
        public List<string> BrowseSources()
        {
            using (var httpResponse = (HttpWebResponse)CreateBrowseRequest("sources").GetResponse())
            using (var stream = httpResponse.GetResponseStream())
            {
                return new DataContractJsonSerializer(typeof(List<string>)).ReadObject(stream) as List<string>;
            }
        }

        /// <summary>
        /// Returns the list of <see cref="Domain">Domains</see>.
        /// </summary>
        /// <returns></returns>
        public List<string> GetDomains()
        {
            // Sends the same domains request as BrowseDomains and returns the same result.
            using (var httpResponse = (HttpWebResponse)CreateBrowseRequest("domains").GetResponse())
            using (var stream = httpResponse.GetResponseStream())
            {
                return new DataContractJsonSerializer(typeof(List<string>)).ReadObject(stream) as List<string>;
            }
        }

        public List<Contracts.SysLogItem> BrowseLogItems(Contracts.SysLogFilter filter)
        {
            // Passing the filter selects the generic overload, so this request is a POST with the
            // filter serialized as JSON in the body.
            using (var httpResponse = (HttpWebResponse)CreateBrowseRequest("logitems", filter).GetResponse())
            using (var stream = httpResponse.GetResponseStream())
            {
                // Dates are parsed in the round-trip o format instead of the serializer's default
                // /Date(...)/ form.
                var serializer = new DataContractJsonSerializer(typeof(List<Contracts.SysLogItem>),
                    new DataContractJsonSerializerSettings
                    {
                        DateTimeFormat = new DateTimeFormat("o"), // Format it as a round-trip date
                    });

                return serializer.ReadObject(stream) as List<Contracts.SysLogItem>;
            }
        }

        public Contracts.ItemDetails GetItemDetails(int itemID)
        {
            const string api = "item-details";
            var queryParams = new Dictionary<string, string>();
            // The id is sent as an itemId query parameter, so this request uses the GET overload
            // and has no body.
            queryParams.Add("itemId", itemID.ToString());

            using (var httpResponse = (HttpWebResponse)CreateBrowseRequest(api, queryParams).GetResponse())
            using (var stream = httpResponse.GetResponseStream())
            {
                var serializer = new DataContractJsonSerializer(typeof(Contracts.ItemDetails));
                return serializer.ReadObject(stream) as Contracts.ItemDetails;
            }
        }

        private HttpWebRequest CreateBrowseRequest(string api, Dictionary<string, string> queryParams = null)
        {
            // Working on a copy in a builder leaves _sysLogUri unchanged across calls.
            var builder = new UriBuilder(_sysLogUri);
            // Adds a slash before the API path is appended, so a base path /log becomes
            // /log/api/syslog-legacy/browse/v1/domains.
            if (!builder.Path.EndsWith("/"))
                builder.Path += "/";

            builder.Path = builder.Path + "api/syslog-legacy/browse/v1/" + Uri.EscapeUriString(api);

            // Any query already on the base URI is parsed first, so its parameters are kept
            // alongside FromApplication and the extra values.
            var queryString = HttpUtility.ParseQueryString(builder.Query);

            // Add appends to an existing key instead of replacing it.
            queryString.Add("FromApplication", ConfigurationManager.ApplicationKey);
            if (queryParams != null)
            {
                foreach (var param in queryParams)
                {
                    queryString.Add(param.Key, param.Value);
                }
            }

            // The collection from ParseQueryString URL-encodes keys and values when turned into a
            // string, so a correlation id containing & or = arrives intact.
            builder.Query = queryString.ToString();

            var uri = builder.Uri;
            // The request is only created and configured here; the caller sends it by calling
            // GetResponse.
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Accept = "application/json";
            request.Method = "GET";

            System.Diagnostics.Trace.WriteLine(string.Format("[SysLogAdminClient] {0}: {1}", request.Method, uri));

            return request;
        }

        /// <summary>
        /// Builds the URI the same way as the GET overload, but makes a POST and writes the JSON
        /// body here, before the caller calls GetResponse.
        /// </summary>
        private HttpWebRequest CreateBrowseRequest<T>(string api, T body, Dictionary<string, string> queryParams = null)
        {
            var builder = new UriBuilder(_sysLogUri);
            if (!builder.Path.EndsWith("/"))
                builder.Path += "/";

            builder.Path = builder.Path + "api/syslog-legacy/browse/v1/" + Uri.EscapeUriString(api);

            var queryString = HttpUtility.ParseQueryString(builder.Query);

            queryString.Add("FromApplication", ConfigurationManager.ApplicationKey);
            if (queryParams != null)
            {
                foreach (var param in queryParams)
                {
                    queryString.Add(param.Key, param.Value);
                }
            }

            builder.Query = queryString.ToString();

            var uri = builder.Uri;
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Accept = "application/json";
            request.ContentType = "application/json";
            request.Method = "POST";

            System.Diagnostics.Trace.WriteLine(string.Format("[SysLogLegacyBrowserRestClient] {0}: {1}", request.Method, uri));

            // Dates in the body use the round-trip o format, the same format BrowseLogItems uses
            // to read them back.
            var serializer = new DataContractJsonSerializer(typeof(T), new DataContractJsonSerializerSettings
            {
                DateTimeFormat = new DateTimeFormat("o"), // Format it as a round-trip date
            });

            // GetRequestStream opens the connection. The request stream has to be closed before
            // GetResponse is called, and the using block does that.
            using (var stream = request.GetRequestStream())
            {
                serializer.WriteObject(stream, body);
            }

            return request;
        }
        /// <summary>
        /// Queries the logitems endpoint with a GET and a correlationId query value, unlike
        /// BrowseLogItems, which POSTs a filter to the same name. The result is read as an array.
        /// </summary>
        public Contracts.SysLogItem[] GetLogItemsFromCorrelationId(string correlationId)
        {
            const string api = "logitems";
            var queryParams = new Dictionary<string, string>();
            queryParams.Add("correlationId", correlationId);

            using (var httpResponse = (HttpWebResponse)CreateBrowseRequest(api, queryParams).GetResponse())
            using (var stream = httpResponse.GetResponseStream())
            {
                var serializer = new DataContractJsonSerializer(typeof(Contracts.SysLogItem[]),
                    new DataContractJsonSerializerSettings
                    {
                        DateTimeFormat = new DateTimeFormat("o"), // Format it as a round-trip date
                    });

                return serializer.ReadObject(stream) as Contracts.SysLogItem[];
            }

        }

    }
}

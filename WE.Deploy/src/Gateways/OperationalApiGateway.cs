/*
 * Calls an operational REST endpoint over HTTP for installation and diagnostics and maps the JSON
 * replies to result objects. Each public method builds a URL under a base address, sends a
 * blocking GET or POST through one shared client, checks the status, and deserializes the
 * camel-cased body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Data.Configuration;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.Common.Web.Services.V1;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using WE.Deploy.Entities;

namespace WE.Deploy.Gateways
{
    // ReSharper disable once InconsistentNaming
    class OperationalApiGateway : IOperationalWsGateway
    {
        /// <summary>
        /// One client is shared by all instances, so the static constructor's settings apply to
        /// every request.
        /// </summary>
        private static readonly HttpClient Client;
        private readonly Uri _baseUri;

        static OperationalApiGateway()
        {
            // Cookies are disabled, so no cookie state carries over between requests on the shared
            // client, and the five-minute timeout allows for long installs.
            Client = new HttpClient(new HttpClientHandler { UseCookies = false })
            {
                Timeout = TimeSpan.FromMinutes(5)
            };
        }

        public OperationalApiGateway(OperationalWsConfig operationalWsConfig)
        {
            if (operationalWsConfig == null)
            {
                throw new ArgumentNullException(nameof(operationalWsConfig));
            }
            if (string.IsNullOrEmpty(operationalWsConfig.Path))
            {
                throw new ArgumentException("Operational path cannot be null or empty.", nameof(OperationalWsConfig.Path));
            }
            _baseUri = new Uri((StringUtil.EndsWith(operationalWsConfig.Path, '/') ? operationalWsConfig.Path : operationalWsConfig.Path + '/'));
        }

        public OperationalWsResult Install(OperationalWsConfig operationalWsConfig, string domainId = null, DatabaseSourceAndAdminCredentials databaseSourceAndAdminCredentials = null, bool force = false)
        {
            var requestUri = CreateRequestUri("install", domainId);
            // Null credentials are accepted and yield a body whose fields are all null.
            var installationParameters = new InstallationParameters(databaseSourceAndAdminCredentials);
            // Blocking with GetAwaiter().GetResult() rethrows the original exception, for example
            // an HttpRequestException from a non-success status, rather than an
            // AggregateException.
            var result = PostAsync<InstallationResult>(requestUri, installationParameters).GetAwaiter().GetResult();
            return ResultTranslator.Map(result);
        }

        public OperationalWsResult PerformDiagnostics(OperationalWsConfig operationalWsConfig, string mode, string domainId = null)
        {
            var requestUri = CreateRequestUri("diagnostics", domainId, mode);
            var result = GetAsync<DiagnosticsResult>(requestUri).GetAwaiter().GetResult();
            return ResultTranslator.Map(result);
        }

        private Uri CreateRequestUri(string api, string domainId, string mode = null)
        {
            // Only non-empty values become query parameters, so an omitted domain or mode leaves
            // the URL without them.
            var queryString = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(domainId))
            {
                queryString["domain"] = domainId;
            }
            if (!string.IsNullOrEmpty(mode))
            {
                queryString["mode"] = mode;
            }
            return new Uri(_baseUri, api).AddQueryStringParameters(queryString);
        }

        private static async Task<T> GetAsync<T>(Uri requestUri)
        {
            var response = await Client.GetAsync(requestUri).ConfigureAwait(false);
            // Any non-2xx status throws here before the body is read.
            response.EnsureSuccessStatusCode();
            var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return DeserializeObject<T>(result);
        }

        private static async Task<T> PostAsync<T>(Uri requestUri, object contentAsObject)
        {
            var content = new StringContent(SerializeObject(contentAsObject), Encoding.UTF8, "application/json");
            var response = await Client.PostAsync(requestUri, content).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return DeserializeObject<T>(result);
        }

        private static T DeserializeObject<T>(string value)
        {
            // Camel-case settings are built on each call and match those used for serialization,
            // so property names like SqlSource travel as "sqlSource".
            var settings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
            return JsonConvert.DeserializeObject<T>(value, settings);
        }

        private static string SerializeObject(object value)
        {
            var settings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
            return JsonConvert.SerializeObject(value, settings);
        }

        /// <summary>
        /// Flattens the optional credentials into the JSON request body; with Json.NET's default
        /// settings, null fields are still written as explicit nulls.
        /// </summary>
        class InstallationParameters
        {
            public InstallationParameters(DatabaseSourceAndAdminCredentials credentials)
            {
                SqlSource = credentials?.SqlSource;
                SqlUsername = credentials?.SqlUsername;
                SqlPassword = credentials?.SqlPassword;
                AdminUsername = credentials?.AdminUsername;
                AdminPassword = credentials?.AdminPassword;
            }

            public string SqlSource { get; }
            public string SqlUsername { get; }
            public string SqlPassword { get; }
            public string AdminUsername { get; }
            public string AdminPassword { get; }
        }
    }
}

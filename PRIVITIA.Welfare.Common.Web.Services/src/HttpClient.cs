/*
 * Wraps System.Net.Http.HttpClient for JSON calls. The constructor fixes the base address. Post
 * serializes the argument with Json.NET, posts it, blocks until the reply arrives, throws on a
 * non-success status and deserializes the body into TReturn.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;

namespace PRIVITIA.Welfare.Common.Web.Services
{
    public class HttpClient : IDisposable
    {
        private System.Net.Http.HttpClient _client;

        public HttpClient(string baseUri)
        {
            // The trailing slash keeps the last path segment of the base when a relative api name
            // is resolved against it; without it, that segment would be replaced.
            baseUri = baseUri.EndsWith("/") ? baseUri : baseUri + "/";

            _client = new System.Net.Http.HttpClient()
            {
                BaseAddress = new Uri(baseUri)
            };
        }

        public TReturn Post<T, TReturn>(string api, T param)
        {
            var content = new StringContent(JsonConvert.SerializeObject(param), Encoding.UTF8, "application/json");
            var response = _client.PostAsync(api, content).Result;
            response.EnsureSuccessStatusCode();

            var strResponse = response.Content.ReadAsStringAsync().Result;
            return JsonConvert.DeserializeObject<TReturn>(strResponse);
        }

        public TReturn Post<TReturn>(string api)
        {
            // Serializes a null of type Type, so the request body is the JSON literal null.
            return Post<Type, TReturn>(api, null);
        }

        public void Dispose()
        {
            _client?.Dispose();
            _client = null;
        }
    }
}

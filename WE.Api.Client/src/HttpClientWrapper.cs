/*
 * Adapts an HttpClient to IHttpClient. The constructor rejects a null client, SendAsync hands each
 * call straight to it, and Dispose disposes it, so the wrapper owns the client it is given.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WE.Api.Client
{
    /// <summary>An <see cref="IHttpClient"/> over an <see cref="HttpClient"/>, which it disposes with itself.</summary>
    public class HttpClientWrapper : IHttpClient
    {
        private readonly HttpClient _client;

        public HttpClientWrapper(HttpClient client)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
        }

        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken)
        {
            return _client.SendAsync(request, completionOption, cancellationToken);
        }

        public void Dispose()
        {
            // Any other code still holding the same HttpClient can no longer use it after this.
            _client.Dispose();
        }
    }
}

/*
 * The single send operation behind every HttpClientExtensions overload, taking a completion option
 * and a cancellation token; implementations are disposable.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WE.Api.Client
{
    public interface IHttpClient : IDisposable
    {
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken);
    }
}

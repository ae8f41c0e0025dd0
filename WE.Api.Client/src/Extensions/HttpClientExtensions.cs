/*
 * Puts HttpClient behind the IHttpClient interface and adds shorthand overloads for GET, POST,
 * PUT, PATCH, DELETE and general sends. Each overload fills in whatever the caller left out: the
 * completion option defaults to DefaultCompletionOption and the token to CancellationToken.None.
 * It then forwards to the full SendAsync. That method builds an HttpRequestMessage from the URI
 * and method, applies the caller's configure callbacks to it, and passes it to
 * IHttpClient.SendAsync. String URIs go through CreateUri first. GetStringAsync is the only method
 * that inspects the response: it returns the body on success and throws ApiFaultException
 * otherwise.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Extensions;
using WE.Api.Common.Exceptions;

namespace WE.Api.Client.Extensions
{
    public static class HttpClientExtensions
    {
        /// <summary>
        /// ResponseContentRead makes the returned task finish only after the whole response body
        /// has been buffered, not as soon as the headers arrive.
        /// </summary>
        private const HttpCompletionOption DefaultCompletionOption = HttpCompletionOption.ResponseContentRead;

        /// <summary>
        /// Returns a new HttpClientWrapper around the given client, so it can be passed wherever an
        /// IHttpClient is expected.
        /// </summary>
        public static IHttpClient AsAbstraction(this HttpClient client)
        {
            return new HttpClientWrapper(client);
        }


        /// <summary>
        /// A null or empty string yields a request with a null RequestUri instead of an exception,
        /// because CreateUri maps those strings to null.
        /// </summary>
        public static Task<HttpResponseMessage> GetAsync(this IHttpClient client, string requestUri, params Action<HttpRequestMessage>[] configure)
        {
            return GetAsync(client, CreateUri(requestUri), configure);
        }

        public static Task<HttpResponseMessage> GetAsync(this IHttpClient client, Uri requestUri, params Action<HttpRequestMessage>[] configure)
        {
            return GetAsync(client, requestUri, DefaultCompletionOption, CancellationToken.None, configure);
        }

        public static Task<HttpResponseMessage> GetAsync(this IHttpClient client, Uri requestUri, CancellationToken cancellationToken, params Action<HttpRequestMessage>[] configure)
        {
            return GetAsync(client, requestUri, DefaultCompletionOption, cancellationToken, configure);
        }

        public static Task<HttpResponseMessage> GetAsync(this IHttpClient client, Uri requestUri, HttpCompletionOption completionOption, params Action<HttpRequestMessage>[] configure)
        {
            return GetAsync(client, requestUri, completionOption, CancellationToken.None, configure);
        }

        /// <summary>
        /// Every GET and GetStringAsync overload ends up here, and this method only fixes the
        /// method to GET before delegating to the full SendAsync.
        /// </summary>
        public static Task<HttpResponseMessage> GetAsync(this IHttpClient client, Uri requestUri, HttpCompletionOption completionOption, CancellationToken cancellationToken, params Action<HttpRequestMessage>[] configure)
        {
            return SendAsync(client, requestUri, HttpMethod.Get, completionOption, cancellationToken, configure);
        }


        public static Task<string> GetStringAsync(this IHttpClient client, string requestUri, params Action<HttpRequestMessage>[] configure)
        {
            return GetStringAsync(client, CreateUri(requestUri), configure);
        }

        public static Task<string> GetStringAsync(this IHttpClient client, Uri requestUri, params Action<HttpRequestMessage>[] configure)
        {
            return GetStringAsync(client, requestUri, DefaultCompletionOption, CancellationToken.None, configure);
        }

        public static Task<string> GetStringAsync(this IHttpClient client, Uri requestUri, CancellationToken cancellationToken, params Action<HttpRequestMessage>[] configure)
        {
            return GetStringAsync(client, requestUri, DefaultCompletionOption, cancellationToken, configure);
        }

        public static Task<string> GetStringAsync(this IHttpClient client, Uri requestUri, HttpCompletionOption completionOption, params Action<HttpRequestMessage>[] configure)
        {
            return GetStringAsync(client, requestUri, completionOption, CancellationToken.None, configure);
        }

        /// <summary>
        /// The using block disposes the response on every path. The fault is read before that
        /// disposal, so the body is still readable. Any 2xx status returns the body text. For
        /// example, a 404 with a plain-text body throws an ApiFaultException whose fault holds 404
        /// and the response's reason phrase.
        /// </summary>
        public static async Task<string> GetStringAsync(this IHttpClient client, Uri requestUri, HttpCompletionOption completionOption, CancellationToken cancellationToken, params Action<HttpRequestMessage>[] configure)
        {
            using (var response = await GetAsync(client, requestUri, completionOption, cancellationToken, configure).ConfigureAwait(false))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }

                throw new ApiFaultException(await response.ReadAsApiFaultAsync().ConfigureAwait(false));
            }
        }


        public static Task<HttpResponseMessage> PostAsync(this IHttpClient client, string requestUri, params Action<HttpRequestMessage>[] configure)
        {
            return PostAsync(client, CreateUri(requestUri), configure);
        }

        public static Task<HttpResponseMessage> PostAsync(this IHttpClient client, Uri requestUri, params Action<HttpRequestMessage>[] configure)
        {
            return PostAsync(client, requestUri, CancellationToken.None, configure);
        }

        /// <summary>
        /// POST, PUT, PATCH and DELETE have no completion-option overload and no content parameter,
        /// so a body has to be set by a configure callback, for example one that assigns
        /// request.Content.
        /// </summary>
        public static Task<HttpResponseMessage> PostAsync(this IHttpClient client, Uri requestUri, CancellationToken cancellationToken, params Action<HttpRequestMessage>[] configure)
        {
            return SendAsync(client, requestUri, HttpMethod.Post, cancellationToken, configure);
        }


        public static Task<HttpResponseMessage> PutAsync(this IHttpClient client, string requestUri, params Action<HttpRequestMessage>[] configure)
        {
            return PutAsync(client, CreateUri(requestUri), configure);
        }

        public static Task<HttpResponseMessage> PutAsync(this IHttpClient client, Uri requestUri, params Action<HttpRequestMessage>[] configure)
        {
            return PutAsync(client, requestUri, CancellationToken.None, configure);
        }

        public static Task<HttpResponseMessage> PutAsync(this IHttpClient client, Uri requestUri, CancellationToken cancellationToken, params Action<HttpRequestMessage>[] configure)
        {
            return SendAsync(client, requestUri, HttpMethod.Put, cancellationToken, configure);
        }


        public static Task<HttpResponseMessage> PatchAsync(this IHttpClient client, string requestUri, params Action<HttpRequestMessage>[] configure)
        {
            return PatchAsync(client, CreateUri(requestUri), configure);
        }

        public static Task<HttpResponseMessage> PatchAsync(this IHttpClient client, Uri requestUri, params Action<HttpRequestMessage>[] configure)
        {
            return PatchAsync(client, requestUri, CancellationToken.None, configure);
        }

        public static Task<HttpResponseMessage> PatchAsync(this IHttpClient client, Uri requestUri, CancellationToken cancellationToken, params Action<HttpRequestMessage>[] configure)
        {
            // A new HttpMethod is built from the string "PATCH" on each call rather than taken
            // from a shared static instance.
            return SendAsync(client, requestUri, new HttpMethod("PATCH"), cancellationToken, configure);
        }


        public static Task<HttpResponseMessage> DeleteAsync(this IHttpClient client, string requestUri, params Action<HttpRequestMessage>[] configure)
        {
            return DeleteAsync(client, CreateUri(requestUri), configure);
        }

        public static Task<HttpResponseMessage> DeleteAsync(this IHttpClient client, Uri requestUri, params Action<HttpRequestMessage>[] configure)
        {
            return DeleteAsync(client, requestUri, CancellationToken.None, configure);
        }

        public static Task<HttpResponseMessage> DeleteAsync(this IHttpClient client, Uri requestUri, CancellationToken cancellationToken, params Action<HttpRequestMessage>[] configure)
        {
            return SendAsync(client, requestUri, HttpMethod.Delete, cancellationToken, configure);
        }


        public static Task<HttpResponseMessage> SendAsync(this IHttpClient client, string requestUri, HttpMethod method, params Action<HttpRequestMessage>[] configure)
        {
            return SendAsync(client, CreateUri(requestUri), method, configure);
        }

        public static Task<HttpResponseMessage> SendAsync(this IHttpClient client, Uri requestUri, HttpMethod method, params Action<HttpRequestMessage>[] configure)
        {
            return SendAsync(client, requestUri, method, DefaultCompletionOption, CancellationToken.None, configure);
        }

        public static Task<HttpResponseMessage> SendAsync(this IHttpClient client, Uri requestUri, HttpMethod method, CancellationToken cancellationToken, params Action<HttpRequestMessage>[] configure)
        {
            return SendAsync(client, requestUri, method, DefaultCompletionOption, cancellationToken, configure);
        }

        public static Task<HttpResponseMessage> SendAsync(this IHttpClient client, Uri requestUri, HttpMethod method, HttpCompletionOption completionOption, params Action<HttpRequestMessage>[] configure)
        {
            return SendAsync(client, requestUri, method, completionOption, CancellationToken.None, configure);
        }

        /// <summary>
        /// Every other overload that builds a request from a URI and method funnels into this one.
        /// A null client throws ArgumentNullException before any request is created. A null
        /// configure array is skipped, and null entries inside it are skipped as well. This method
        /// does not dispose the request; it is handed to the client's SendAsync unchanged.
        /// </summary>
        public static Task<HttpResponseMessage> SendAsync(this IHttpClient client, Uri requestUri, HttpMethod method, HttpCompletionOption completionOption, CancellationToken cancellationToken, params Action<HttpRequestMessage>[] configure)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            var request = new HttpRequestMessage { RequestUri = requestUri, Method = method };

            if (configure != null)
            {
                configure.ForEach(x =>
                {
                    x?.Invoke(request);
                });
            }

            return client.SendAsync(request, completionOption, cancellationToken);
        }


        /// <summary>
        /// These three overloads send a request the caller has already built, so CreateUri and the
        /// configure callbacks are not used. Omitted options become ResponseContentRead and no
        /// cancellation. A null client here fails with a NullReferenceException rather than an
        /// ArgumentNullException.
        /// </summary>
        public static Task<HttpResponseMessage> SendAsync(this IHttpClient client, HttpRequestMessage request)
        {
            return client.SendAsync(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None);
        }

        public static Task<HttpResponseMessage> SendAsync(this IHttpClient client, HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return client.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken);
        }

        public static Task<HttpResponseMessage> SendAsync(this IHttpClient client, HttpRequestMessage request, HttpCompletionOption completionOption)
        {
            return client.SendAsync(request, completionOption, CancellationToken.None);
        }


        private static Uri CreateUri(string uriString)
        {
            return string.IsNullOrEmpty(uriString) ? null : new Uri(uriString, UriKind.RelativeOrAbsolute);
        }
    }
}

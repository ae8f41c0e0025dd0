/*
 * Changes an HttpRequestMessage in place, which makes these methods usable inside the configure
 * callbacks taken by the send overloads. Headers are added under an optional name prefix. Query
 * parameters are applied by replacing RequestUri with the Uri returned by the common library's
 * UriExtensions.
 */
using System.Collections.Generic;
using System.Net.Http;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Extensions;

namespace WE.Api.Client.Extensions
{
    public static class HttpRequestMessageExtensions
    {
        public static void AddHeader(this HttpRequestMessage request, KeyValuePair<string, string> header, string prefix = null)
        {
            AddHeader(request, header.Key, header.Value, prefix);
        }

        /// <summary>
        /// A null request is silently ignored. A non-empty prefix is placed in front of the name,
        /// so "Id" with prefix "X-" is added as "X-Id". Content headers such as Content-Type cannot
        /// be added through request Headers and make Add throw.
        /// </summary>
        public static void AddHeader(this HttpRequestMessage request, string name, string value, string prefix = null)
        {
            request?.Headers.Add(name.AddPrefix(prefix), value);
        }

        /// <summary>
        /// A null sequence does nothing; each pair is added through AddHeader with the same prefix.
        /// </summary>
        public static void AddHeaders(this HttpRequestMessage request, IEnumerable<KeyValuePair<string, string>> headers, string prefix = null)
        {
            if (headers != null)
            {
                headers.ForEach(header =>
                {
                    AddHeader(request, header, prefix);
                });
            }
        }

        /// <summary>
        /// RequestUri is replaced rather than edited, since Uri is immutable. Unlike AddHeader, a
        /// null request throws a NullReferenceException here.
        /// </summary>
        public static void AddQueryStringParameter(this HttpRequestMessage request, KeyValuePair<string, string> parameter)
        {
            request.RequestUri = PRIVITIA.Welfare.Common.Extensions.UriExtensions.AddQueryStringParameter(request.RequestUri, parameter);
        }

        public static void AddQueryStringParameter(this HttpRequestMessage request, string name, string value)
        {
            request.RequestUri = PRIVITIA.Welfare.Common.Extensions.UriExtensions.AddQueryStringParameter(request.RequestUri, name, value);
        }

        public static void AddQueryStringParameters(this HttpRequestMessage request, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            request.RequestUri = PRIVITIA.Welfare.Common.Extensions.UriExtensions.AddQueryStringParameters(request.RequestUri, parameters);
        }
    }
}

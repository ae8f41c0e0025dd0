/*
 * Builds the authenticated HttpWebRequests that the log REST clients send. Both
 * CreateBrowseRequest overloads join the API path onto the base URI and add FromApplication plus
 * any caller query values. They then create the request through IWebRequestWrapper and add
 * authentication headers from IAuthDataFactory. The generic overload also makes the request a POST
 * and writes the body as JSON before returning it. Subclasses send the returned request and parse
 * the reply themselves.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Web;
using PRIVITIA.Welfare.Common.Configuration;
using static PRIVITIA.Welfare.Common.Log.RestApiLogServiceClient;

namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST
{
    public class BaseAuthenticatedRestClient
    {
        /// <summary>
        /// May be null; ApplyAuthentication then adds no authentication headers.
        /// </summary>
        private readonly IAuthDataFactory _authDataFactory;
        /// <summary>
        /// One wrapper is reused for every request this client builds; its Create replaces the
        /// request it holds, which is why each request is read back from it straight after
        /// building.
        /// </summary>
        private readonly IWebRequestWrapper _webRequestWrapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseAuthenticatedRestClient" /> class.
        /// </summary>
        public BaseAuthenticatedRestClient(IAuthDataFactory authDataFactory, IWebRequestWrapper webRequestWrapper = null)
        {
            _authDataFactory = authDataFactory;
            _webRequestWrapper = webRequestWrapper;

            // Falls back to the default web request wrapper when none is passed in
            if (_webRequestWrapper == null)
                _webRequestWrapper = new WebRequestWrapper();
        }

        /// <summary>
        /// GET variant with no body, for endpoints that take only query values.
        /// </summary>
        protected HttpWebRequest CreateBrowseRequest(Uri baseUri, string api, Dictionary<string, string> queryParams = null)
        {
            var uri = new UriBuilder(baseUri);

            // Ensure the baseUri passed in is normalized even if given a relative path to the api
            uri.Path = uri.Path.EndsWith("/") ? uri.Path + api : uri.Path + "/" + api;

            // Any query already on the base URI is kept; adding a key it already has keeps both
            // values.
            var query = HttpUtility.ParseQueryString(uri.Query);

            query.Add("FromApplication", ConfigurationManager.ApplicationKey);

            if (queryParams != null)
                foreach (var pair in queryParams)
                {
                    query.Add(pair.Key, pair.Value);
                }

            // Serializing the collection URL-encodes the values, so a value containing "&" does
            // not split into two parameters.
            uri.Query = query.ToString();

            var reqUri = uri.Uri;
            var request = _webRequestWrapper.Create(reqUri, HttpMethod.Get.Method);

            // For AuthDataFactory this calls the identity provider and can throw
            // ApplicationException, in which case no request is returned.
            request.ApplyAuthentication(_authDataFactory);

            Trace.WriteLine($"[SysLogAdminClient] {request.Method}: {reqUri}");

            return request.Request;
        }

        /// <summary>
        /// POST variant; the body is serialized as the declared type T.
        /// </summary>
        protected HttpWebRequest CreateBrowseRequest<T>(Uri baseUri, string api, T body, Dictionary<string, string> queryParams = null)
        {
            var uri = new UriBuilder(baseUri);

            // Ensure the baseUri passed in is normalized even if given a relative path to the api
            uri.Path = uri.Path.EndsWith("/") ? uri.Path + api : uri.Path + "/" + api;

            var query = HttpUtility.ParseQueryString(uri.Query);

            query.Add("FromApplication", ConfigurationManager.ApplicationKey);

            if (queryParams is object)
                foreach (var pair in queryParams)
                {
                    query.Add(pair.Key, pair.Value);
                }

            uri.Query = query.ToString();

            var reqUri = uri.Uri;
            var request = _webRequestWrapper.Create(reqUri, HttpMethod.Post.Method);

            // Headers are applied before GetRequestStream, because HttpWebRequest refuses header
            // changes once the request stream has been obtained.
            request.ApplyAuthentication(_authDataFactory);

            Trace.WriteLine($"[SysLogBrowserRestClient] {request.Method}: {reqUri}");

            // Bodies are always written with the surrogate and the round-trip "o" date format.
            var jsonSerializerSettings = new DataContractJsonSerializerSettings()
            {
                DateTimeFormat = new System.Runtime.Serialization.DateTimeFormat("o"),
                DataContractSurrogate = new LogRestJsonSerializerSurrogate()
            };

            var serializer = new DataContractJsonSerializer(typeof(T), jsonSerializerSettings);

            // Disposing the stream completes the body before the caller sends the request through
            // GetResponse.
            using (var requestStream = request.GetRequestStream())
            {
                serializer.WriteObject(requestStream, body);
            }

            return request.Request;
        }
    }
}

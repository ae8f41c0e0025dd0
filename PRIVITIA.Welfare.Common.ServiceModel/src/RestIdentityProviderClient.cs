/*
 * Calls a REST identity-provider endpoint with plain HttpWebRequest POSTs, and the same object
 * also serves as both factory contracts and as their WCF-style client wrappers. Each operation
 * builds a URI under the base address and adds FromApplication from configuration, plus an
 * optional domain, to the query. It then sends the request and maps the response: a 400 whose body
 * carries Status and Message becomes the thrown exception, any other non-OK status becomes a
 * generic exception, and OK yields the result. The create calls send properties as Property_ lines
 * and read the key from a Status/IdentityKey text body, while ExistsIdentity reads only the status
 * code. The only state is the base address, set once.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.Common.Net;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    internal class RestIdentityProviderClient : RestServiceBase,
        IWcfClient<IIdentityFactory>, IWcfClient<IIdentityFactory2>,
        IIdentityFactory, IIdentityFactory2
    {
        #region Fields (1)

        /// <summary>
        /// Root for every request URI; assigned once in the constructor and never changed, so one
        /// instance can serve repeated calls.
        /// </summary>
        private readonly Uri _baseAddress;

        #endregion Fields

        #region Constructors (1)

        public RestIdentityProviderClient(Uri baseAddress)
        {
            _baseAddress = baseAddress;
        }

        #endregion Constructors

        #region Implementation of IIdentityFactory

        public CreateIdentityResponse CreateIdentity(CreateIdentityRequest request)
        {
            const string api = "CreateIdentity";
            var requestBuilder = new UriBuilder(GetRequestUri(api));
            // Parsing the existing query and writing it back keeps any parameters already on the
            // base address while adding FromApplication and, when a DomainId is given, domain.
            var parsedQuery = HttpUtility.ParseQueryString(requestBuilder.Query);
            parsedQuery["FromApplication"] = ConfigurationManager.ApplicationKey;
            if (!string.IsNullOrEmpty(request.DomainId))
                parsedQuery["domain"] = request.DomainId;
            requestBuilder.Query = parsedQuery.ToQueryString();
            var webRequest = (HttpWebRequest) WebRequest.Create(requestBuilder.Uri);
            webRequest.Method = "POST";
            
            // The body is one line per property, e.g. key Role with value admin is written as
            // Property_Role=admin plus a line break; closing the writer flushes and closes the
            // request stream, which must happen before the response is requested.
            var writer = new StreamWriter(webRequest.GetRequestStream());
            foreach (var userInfo in request.Properties)
            {
                writer.Write("Property_");
                writer.Write(userInfo.Key);
                writer.Write("=");
                writer.WriteLine(userInfo.Value);                    
            }
            writer.Close();

            // GetHttpResponse hands back 400 responses instead of throwing, so the server's error
            // body can become the exception; other error statuses surface as the WebException it
            // rethrows.
            using (var response = GetHttpResponse(webRequest))
            {
                Exception exception;
                if (response.StatusCode == HttpStatusCode.BadRequest &&
                    DeserializeException(response, out exception))
                    throw exception;

                // Reached for a 400 whose body lacked a usable Status or Message, or for a non-OK
                // status that the request returned without throwing.
                if (response.StatusCode != HttpStatusCode.OK)
                    throw new Exception("Create identity call failed with status code " + (int)response.StatusCode);
                return new CreateIdentityResponse
                {
                    Key = DeserializeIdentityKey(response)
                };
            }
        }

        /// <summary>
        /// Same flow as CreateIdentity against the CreatePrincipal endpoint, with the key read from
        /// the same Status/IdentityKey body format.
        /// </summary>
        public CreatePrincipalResponse CreatePrincipal(CreatePrincipalRequest request)
        {
            const string api = "CreatePrincipal";
            var requestBuilder = new UriBuilder(GetRequestUri(api));
            var parsedQuery = HttpUtility.ParseQueryString(requestBuilder.Query);
            parsedQuery["FromApplication"] = ConfigurationManager.ApplicationKey;
            if (!string.IsNullOrEmpty(request.DomainId))
                parsedQuery["domain"] = request.DomainId;
            requestBuilder.Query = parsedQuery.ToQueryString();
            var webRequest = (HttpWebRequest)WebRequest.Create(requestBuilder.Uri);
            webRequest.Method = "POST";

            var writer = new StreamWriter(webRequest.GetRequestStream());
            foreach (var property in request.Properties)
            {
                writer.Write("Property_");
                writer.Write(property.Key);
                writer.Write("=");
                writer.WriteLine(property.Value);
            }
            writer.Close();

            using (var response = GetHttpResponse(webRequest))
            {
                Exception exception;
                if (response.StatusCode == HttpStatusCode.BadRequest &&
                    DeserializeException(response, out exception))
                    throw exception;

                if (response.StatusCode != HttpStatusCode.OK)
                    throw new Exception("Create principal call failed with status code " + (int)response.StatusCode);
                return new CreatePrincipalResponse
                {
                    Key = DeserializeIdentityKey(response)
                };
            }
        }

        public void RemoveIdentity(RemoveIdentityRequest request)
        {
            // The identity key travels as a path segment, e.g. RemoveIdentity/abc123, and is
            // appended as given.
            var api = "RemoveIdentity/" + request.IdentityKey;
            var requestBuilder = new UriBuilder(GetRequestUri(api));
            var parsedQuery = HttpUtility.ParseQueryString(requestBuilder.Query);
            parsedQuery["FromApplication"] = ConfigurationManager.ApplicationKey;
            if (!string.IsNullOrEmpty(request.DomainId))
                parsedQuery["domain"] = request.DomainId;
            requestBuilder.Query = parsedQuery.ToQueryString();

            var webRequest = (HttpWebRequest)WebRequest.Create(requestBuilder.Uri);
            webRequest.Method = "POST";
            // No body is sent, so a zero length is declared for the POST instead of opening a
            // request stream.
            webRequest.ContentLength = 0;

            using (var response = GetHttpResponse(webRequest))
            {
                Exception exception;
                if (response.StatusCode == HttpStatusCode.BadRequest &&
                    DeserializeException(response, out exception))
                    throw exception;

                if (response.StatusCode != HttpStatusCode.OK)
                    throw new Exception("Remove identity call failed with status code " + (int)response.StatusCode);
            }
        }

        public ExistsIdentityResponse ExistsIdentity(ExistsIdentityRequest request)
        {
            var api = "ExistsIdentity/" + request.IdentityKey;
            var requestBuilder = new UriBuilder(GetRequestUri(api));
            var parsedQuery = HttpUtility.ParseQueryString(requestBuilder.Query);
            parsedQuery["FromApplication"] = ConfigurationManager.ApplicationKey;
            if (!string.IsNullOrEmpty(request.DomainId))
                parsedQuery["domain"] = request.DomainId;
            requestBuilder.Query = parsedQuery.ToQueryString();

            var webRequest = (HttpWebRequest)WebRequest.Create(requestBuilder.Uri);
            webRequest.Method = "POST";
            webRequest.ContentLength = 0;

            // Errors are handled here rather than through GetHttpResponse, because a 404 is an
            // expected answer meaning the identity does not exist.
            HttpWebResponse response = null;
            WebException webException = null;

            try
            {
                response = (HttpWebResponse) webRequest.GetResponse();
            }
            catch (WebException e)
            {
                webException = e;
                // Any HTTP error response is kept for inspection; only failures with no response
                // at all, such as connection errors, are rethrown at once.
                response = e.Response as HttpWebResponse;
                if (response == null)
                    throw;
            }

            using (response)
            {
                // OK means the identity exists and NotFound means it does not; both results are
                // returned after the response is disposed.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return new ExistsIdentityResponse
                    {
                        Exists = true
                    };
                }
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return new ExistsIdentityResponse
                    {
                        Exists = false
                    };
                }
            }

            // Any other error status rethrows the original WebException once the response has been
            // disposed.
            if (webException != null)
            {
                throw webException;
            }

            // Reached only when the request completed without a WebException but returned a status
            // other than OK or NotFound, which is reported as not existing.
            return new ExistsIdentityResponse
            {
                Exists = false
            };
        }

        #endregion

        #region Implementation of IWcfClient<IIdentityFactory>

        /// <summary>
        /// Both client interfaces return this instance as the channel, so the REST client stands in
        /// wherever a WCF channel is expected.
        /// </summary>
        IIdentityFactory IWcfClient<IIdentityFactory>.Channel
        {
            get { return this; }
        }

        #endregion

        #region Implementation of IWcfClient<IIdentityFactory2>

        IIdentityFactory2 IWcfClient<IIdentityFactory2>.Channel
        {
            get { return this; }
        }

        #endregion        

        #region Implementation of IDisposable

        /// <summary>
        /// Holds nothing to release; each call disposes its own response.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

        #region Private Methods (2)

        Uri GetRequestUri(string apiUrl)
        {
            return new Uri(_baseAddress, "REST/V1/IdentityProvider.aspx/" + apiUrl);
        }

        private static string DeserializeIdentityKey(HttpWebResponse response)
        {
            using(var responseStream = response.GetResponseStream())
            using (var reader = new StreamReader(responseStream))
            {
                // The body must start with Status= and digits; the lazy scan then stops at the
                // first IdentityKey= or at the end. With Singleline, group 3 runs greedily to the
                // last character that is not CR or LF, so Status=0\r\nIdentityKey=abc\r\n yields
                // abc and a body without IdentityKey yields an empty group.
                var match = Regex.Match(reader.ReadToEnd(),
                    @"^Status=(\d+).*?(IdentityKey=(.*[^\r\n])|$)",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // A body that does not start with Status= gives an empty key rather than an
                // exception.
                if (!match.Success)
                    return string.Empty;

                return match.Groups[3].Value;
            }
        }

        #endregion Private Methods
    }
}

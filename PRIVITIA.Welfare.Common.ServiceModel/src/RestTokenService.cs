/*
 * Implements the token service contract over the identity provider's REST endpoint, creating and
 * verifying access and refresh tokens with POST requests. Both create calls go through
 * CreateToken, which puts the client id, lifetime in seconds and optional scope in the path, sends
 * the request properties as Property_ lines, and reads the result from an IdentityKey= line. Both
 * verify calls go through VerifyToken, which passes domain, scope and client id in the query,
 * sends the token text as the body, and builds a Token from the Property_ lines of the reply. A
 * 400 carrying Status and Message becomes that server exception, and any other non-OK reply
 * becomes a generic exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.Common.Net;
using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    internal class RestTokenService : RestServiceBase, IWcfClient<ITokenService>, ITokenService
    {
        #region Fields (1)

        private readonly Uri _baseAddress;

        #endregion Fields

        #region Implementation of IWcfClient<ITokenService>

        /// <summary>
        /// Returns this instance, so callers using the WCF client pattern reach the REST methods
        /// directly.
        /// </summary>
        ITokenService IWcfClient<ITokenService>.Channel
        {
            get { return this; }
        }

        #endregion

        #region Constructors (1)

        public RestTokenService(Uri baseAddress)
        {
            _baseAddress = baseAddress;
        }

        #endregion Constructors

        #region Implementation of ITokenService

        public CreateAccessTokenResponse CreateAccessToken(CreateAccessTokenRequest request)
        {
            // Access and refresh creation differ only in the endpoint name chosen inside
            // CreateToken.
            return new CreateAccessTokenResponse
            {
                AccessToken = CreateToken(request, false)};
        }

        public CreateRefreshTokenResponse CreateRefreshToken(CreateRefreshTokenRequest request)
        {
            return new CreateRefreshTokenResponse
            {
                RefreshToken = CreateToken(request, true)
            };
        }

        private string CreateToken(CreateTokenRequest request, bool isRefreshToken)
        {
            var api = isRefreshToken ? "CreateRefreshToken" : "CreateAccessToken";
            // The path carries the call parameters, e.g. CreateAccessToken with client web, a
            // one-hour lifetime and scope read gives .../CreateAccessToken/web/3600/read.
            var requestBuilder = new UriBuilder(GetRequestUri(api, request.ClientId, request.Lifetime, request.Scope));
            var parsedQuery = HttpUtility.ParseQueryString(requestBuilder.Query);
            parsedQuery["FromApplication"] = ConfigurationManager.ApplicationKey;
            if (!string.IsNullOrEmpty(request.DomainId))
                parsedQuery["domain"] = request.DomainId;
            requestBuilder.Query = parsedQuery.ToQueryString();
            var webRequest = (HttpWebRequest)WebRequest.Create(requestBuilder.Uri);
            webRequest.Method = "POST";

            // The body is fully written and the request stream closed before GetResponse is
            // called; a null Properties sends an empty body.
            using (var requestStream = webRequest.GetRequestStream())
            {
                using (var writer = new StreamWriter(requestStream))
                {
                    if (request.Properties != null)
                    {
                        foreach (var property in request.Properties)
                        {
                            writer.Write("Property_");
                            writer.Write(property.Key);
                            writer.Write("=");
                            writer.WriteLine(property.Value);
                        }
                    }
                    writer.Flush();
                }
            }

            HttpWebResponse response = null;

            // Any HTTP error response, not only 400, is kept so the status checks below handle it;
            // failures with no response rethrow.
            try
            {
                response = (HttpWebResponse)webRequest.GetResponse();
            }
            catch (WebException e)
            {
                response = e.Response as HttpWebResponse;
                if (response == null)
                    throw;
            }

            using (response)
            {
                Exception exception;
                if (response.StatusCode == HttpStatusCode.BadRequest &&
                    DeserializeException(response, out exception))
                    throw exception;

                // Reached for a 400 without a readable Status/Message body, or for any other
                // non-OK status.
                if (response.StatusCode != HttpStatusCode.OK)
                    throw new Exception("Create access token call failed with status code " + (int)response.StatusCode);
                return DeserializeTokenResponse(response);
            }
        }

        public VerifyAccessTokenResponse VerifyAccessToken(VerifyAccessTokenRequest request)
        {
            return new VerifyAccessTokenResponse
            {
                Token = VerifyToken(request, request.AccessToken, false)
            };
        }

        public VerifyRefreshTokenResponse VerifyRefreshToken(VerifyRefreshTokenRequest request)
        {
            return new VerifyRefreshTokenResponse
            {
                Token = VerifyToken(request, request.RefreshToken, true)
            };
        }

        private Token VerifyToken(VerifyTokenRequest request, string token, bool isRefresh)
        {
            // The token type only selects the endpoint; unlike the create calls, the path carries
            // no parameters.
            var api = isRefresh ? "VerifyRefreshToken" : "VerifyAccessToken";
            var requestBuilder = new UriBuilder(GetVerifyRequestUri(api));
            var parsedQuery = HttpUtility.ParseQueryString(requestBuilder.Query);
            parsedQuery["FromApplication"] = ConfigurationManager.ApplicationKey;
            if (!string.IsNullOrEmpty(request.DomainId))
                parsedQuery["Domain"] = request.DomainId;
            if (!string.IsNullOrEmpty(request.Scope))
                parsedQuery["Token.Scope"] = request.Scope;
            if (!string.IsNullOrEmpty(request.ClientId))
                parsedQuery["Token.ClientId"] = request.ClientId;
            requestBuilder.Query = parsedQuery.ToQueryString();
            var webRequest = (HttpWebRequest)WebRequest.Create(requestBuilder.Uri);
            webRequest.Method = "POST";

            using (var writer = new StreamWriter(webRequest.GetRequestStream()))
            {
                // The token is the whole body, followed by a line break.
                writer.WriteLine(token);
                writer.Flush();
            }

            HttpWebResponse response = null;

            try
            {
                response = (HttpWebResponse)webRequest.GetResponse();
            }
            catch (WebException e)
            {
                response = e.Response as HttpWebResponse;
                if (response == null)
                    throw;
            }

            using (response)
            {
                Exception exception;
                if (response.StatusCode == HttpStatusCode.BadRequest &&
                    DeserializeException(response, out exception))
                    throw exception;

                if (response.StatusCode != HttpStatusCode.OK)
                    throw new Exception("Create access token call failed with status code " + (int)response.StatusCode);
                // An OK body without Property_ lines yields a Token built from an empty
                // dictionary.
                return DeserializeToken(response);
            }
        }

        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
        }

        #endregion

        #region Private Methods (4)

        private Uri GetRequestUri(string api, string clientId, TimeSpan lifetime, string scope)
        {
            // F0 rounds the lifetime to whole seconds, e.g. 90.6 seconds becomes 91 and 30 minutes
            // becomes 1800; client id and scope are inserted as given, with scope as a fourth
            // segment only when present.
            var apiUrl = string.Format("REST/V1/IdentityProvider.aspx/{0}/{1}/{2:F0}", api, clientId, lifetime.TotalSeconds);
            if (!string.IsNullOrEmpty(scope))
                apiUrl += "/" + scope;
            // Resolved relative to the base address, so a base without a trailing slash loses its
            // last path segment.
            return new Uri(_baseAddress, apiUrl);
        }

        private Uri GetVerifyRequestUri(string api)
        {
            var apiUrl = "REST/V1/IdentityProvider.aspx/" + api;
            return new Uri(_baseAddress, apiUrl);
        }

        private static string DeserializeTokenResponse(HttpWebResponse response)
        {
            using (var responseStream = response.GetResponseStream())
            using (var reader = new StreamReader(responseStream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // The lazy first group splits at the first equals sign, e.g. IdentityKey=ab=c
                    // gives key IdentityKey and value ab=c; the first matching line wins.
                    var match = Regex.Match(line, @"(.*?)=(.*)");
                    if (!match.Success)
                    {
                        continue;
                    }
                    var key = match.Groups[1].Value;
                    var value = match.Groups[2].Value;
                    if(string.Equals(key, "IdentityKey", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return value;
                    }                    
                }
            }
            // Thrown when the OK body has no IdentityKey line, so a create call never returns
            // null.
            throw new Exception("Access token not found in response");
        }

        private static Token DeserializeToken(HttpWebResponse response)
        {
            using (var responseStream = response.GetResponseStream())
            using (var reader = new StreamReader(responseStream))
            {
                var content = reader.ReadToEnd();
                var dataRecords = new Dictionary<string, string>();                
                // Splitting on \n leaves any trailing \r on each line; the Trim on values removes
                // it.
                foreach (var line in content.Split('\n'))
                {
                    if (line.StartsWith("Property_"))
                    {
                        // The key is the text between the nine-character Property_ prefix and the
                        // first equals sign, e.g. Property_Role=admin\r gives Role and admin.
                        // Lines without = are skipped, and later duplicates overwrite earlier
                        // ones.
                        var index = line.IndexOf('=');
                        if (index > 0)
                        {
                            var key = line.Substring(9, index - 9);
                            var value = line.Substring(index + 1);
                            dataRecords[key] = value.Trim();
                        }
                    }
                }
                return new Token(dataRecords);
            }
        }

        #endregion Private Methods
    }
}

/*
 * REST clients for the identity provider: RestArtifactService creates and resolves artifacts, and
 * RestIdentityAuthority authenticates users. Each call builds a URL under
 * REST/V1/IdentityProvider.aspx relative to a base address, adds FromApplication and an optional
 * domain to the query, sends a POST and reads a plain-text reply of key=value lines. A 400 reply
 * with a Message line becomes that exception, and any other non-200 status becomes a generic
 * Exception carrying the numeric code. A 200 reply is parsed line by line into artifacts, a token
 * or an authentication result. Each request opens and disposes its own response, so the objects
 * keep only the base address.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.Common.Net;
using PRIVITIA.Welfare.Common.ServiceModel.V1;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using Token = PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts.Token;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    /// <summary>
    /// One object implements all three artifact contracts and their IWcfClient wrappers, so it can
    /// stand wherever a WCF client is expected; each Channel property returns this same instance.
    /// </summary>
    internal class RestArtifactService : RestServiceBase, IWcfClient<IArtifactService>,
        IWcfClient<IArtifactService2>, IWcfClient<IArtifactService3>,
        IArtifactService, IArtifactService2, IArtifactService3
    {
        #region Constructors and Finalizers

        public RestArtifactService(Uri baseAddress)
        {
            _baseAddress = baseAddress;
        }

        #endregion

        #region Implementation of IWcfClient

        IArtifactService IWcfClient<IArtifactService>.Channel
        {
            get { return this; }
        }

        IArtifactService2 IWcfClient<IArtifactService2>.Channel
        {
            get { return this; }
        }

        IArtifactService3 IWcfClient<IArtifactService3>.Channel
        {
            get { return this; }
        }

        #endregion

        #region Implementation of IArtifactService

        /// <summary>
        /// Asks for exactly one artifact. CreateArtifactInternal throws if the count differs, so
        /// First never meets an empty list.
        /// </summary>
        public CreateArtifactResponse CreateArtifact(CreateArtifactRequest request)
        {
            var artifacts = CreateArtifactInternal(request.IdentityKey, request.DomainId, 1);

            return new CreateArtifactResponse {Artifact = artifacts.First()};
        }

        /// <summary>
        /// Resolves an artifact back to its associated identity and context.
        /// </summary>
        public ResolveArtifactResponse ResolveArtifact(ResolveArtifactRequest request)
        {
            // The artifact is appended to the path as is, and the domain goes into the query only
            // when it is non-empty.
            var path = "ResolveArtifact/" + request.Artifact;
            var url = new UriBuilder(GetRequestUri(path));

            var query = HttpUtility.ParseQueryString(url.Query);
            query["FromApplication"] = ConfigurationManager.ApplicationKey;
            if (!string.IsNullOrEmpty(request.DomainId))
            {
                query["domain"] = request.DomainId;
            }
            url.Query = query.ToQueryString();

            var httpWebRequest = (HttpWebRequest) WebRequest.Create(url.Uri);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentLength = 0;
            using (var httpWebResponse = GetHttpResponse(httpWebRequest))
            {
                Exception exception;
                // A 400 reply with a Message line rethrows the server's message. A 400 reply
                // without one falls through to the next check and is reported as status 400.
                if (httpWebResponse.StatusCode == HttpStatusCode.BadRequest &&
                    DeserializeException(httpWebResponse, out exception))
                {
                    throw exception;
                }

                if (httpWebResponse.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Resolve artifact call failed with status code " +
                                        ((int) httpWebResponse.StatusCode));
                }

                var token = DeserializeToken(httpWebResponse);
                return new ResolveArtifactResponse() {Token = token};
            }
        }

        #endregion

        #region Implementation of IArtifactService3

        /// <summary>
        /// Like CreateArtifacts, but also passes a lifetime. A TimespanMilliseconds of zero or less
        /// leaves the lifetime out of the path, giving the same request as CreateArtifacts.
        /// </summary>
        public CreateArtifactsResponse CreateShortLivedArtifacts(CreateShortLivedArtifactsRequest request)
        {
            var artifacts = CreateArtifactInternal(request.IdentityKey, request.DomainId, request.Number, request.TimespanMilliseconds);

            return new CreateArtifactsResponse {Artifacts = artifacts.ToArray()};
        }

        #endregion

        #region Implementation of IArtifactService2

        public CreateArtifactsResponse CreateArtifacts(CreateArtifactsRequest request)
        {
            var artifacts = CreateArtifactInternal(request.IdentityKey, request.DomainId, request.Number);

            return new CreateArtifactsResponse {Artifacts = artifacts.ToArray()};
        }
        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// Nothing to release, since each call disposes its own response.
        /// </summary>
        public void Dispose()
        { }

        #endregion

        #region Private members

        private readonly Uri _baseAddress;
        private Uri GetRequestUri(string apiUrl) { return new Uri(_baseAddress, "REST/V1/IdentityProvider.aspx/" + apiUrl);}

        private List<string> CreateArtifactInternal(string identityKey, string domainId, int count, int timespanMilliseconds = 0)
        {
            // Example: key k1, count 3 and timespan 60000 give CreateArtifact/k1/3/60000; with
            // timespan 0 the path stays CreateArtifact/k1/3.
            var path = $"CreateArtifact/{identityKey}/{count}";
            if (timespanMilliseconds > 0)
            {
                path += $"/{timespanMilliseconds}";
            }

            var url = new UriBuilder(GetRequestUri(path));

            var query = HttpUtility.ParseQueryString(url.Query);
            query["FromApplication"] = ConfigurationManager.ApplicationKey;
            if (!string.IsNullOrEmpty(domainId))
            {
                query["domain"] = domainId;
            }
            url.Query = query.ToQueryString();

            var httpWebRequest = (HttpWebRequest) WebRequest.Create(url.Uri);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentLength = 0;
            using (var httpWebResponse = GetHttpResponse(httpWebRequest))
            {
                Exception exception;
                if (httpWebResponse.StatusCode == HttpStatusCode.BadRequest && DeserializeException(httpWebResponse, out exception))
                {
                    throw exception;
                }

                if (httpWebResponse.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Create artifact call failed with status code " + ((int) httpWebResponse.StatusCode));
                }

                var artifacts = DeserializeArtifacts(httpWebResponse);
                // The reply must hold exactly count artifacts, which lets callers such as
                // CreateArtifact index into the result.
                if (artifacts.Count != count)
                {
                    throw new Exception($"Unexpected number of artifacts created. Expected {count}, got {artifacts.Count}");
                }
                return artifacts;
            }
        }

        #endregion Private methods

        /// <summary>
        /// Keeps the value of each line matching Artifact_&lt;digits&gt;=value, in line order, and
        /// ignores the number itself; other lines are skipped. The pattern is not anchored, so a
        /// match can start mid-line, and the value runs from that '=' to the end of the line.
        /// </summary>
        private static List<string> DeserializeArtifacts(HttpWebResponse response)
        {
            using (var stream = response.GetResponseStream())
            {
                var results = new List<string>();
                using (var reader = new System.IO.StreamReader(stream))
                {
                    var line = reader.ReadLine();
                    while (line != null)
                    {
                        var match = Regex.Match(line, @"(Artifact_\d+)=(.*)");
                        if (!match.Success)
                        {
                            line = reader.ReadLine();
                            continue;
                        }

                        var artifact = match.Groups[2].Value;
                        results.Add(artifact);

                        line = reader.ReadLine();
                    }

                    return results;
                }
            }
        }
        /// <summary>
        /// Reads key=value lines, splitting each at its first '='. IdentityKey matches in any case,
        /// while the Property_ and Role_ prefixes must match case exactly and are stripped to form
        /// the names. Both dictionaries ignore case, so a later line whose name differs only in
        /// case replaces the earlier value. Roles keep only their values. Example: Property_Level=3
        /// sets properties["Level"] to "3". If no IdentityKey line arrives, the key stays null.
        /// </summary>
        private static Token DeserializeToken(HttpWebResponse response)
        {
            string identityKey      = null;
            var properties          = new Dictionary<string, string> ( StringComparer.OrdinalIgnoreCase );
            var roles               = new Dictionary<string, string> ( StringComparer.OrdinalIgnoreCase );

            using ( var stream = response.GetResponseStream() )
            using ( var reader = new System.IO.StreamReader ( stream ) )
            {
                var line            = reader.ReadLine();
                while ( line != null )
                {
                    var codeMatch   = Regex.Match ( line, @"(.*?)=(.*)" );
                    if ( !codeMatch.Success )
                    {
                        line        = reader.ReadLine();
                        continue;
                    }

                    var key         = codeMatch.Groups[1].Value;
                    var value       = codeMatch.Groups[2].Value;

                    if ( string.Equals ( key, "IdentityKey", StringComparison.InvariantCultureIgnoreCase ))
                    {
                        identityKey = value;
                    }
                    else if ( key.StartsWith ( "Property_" ) )
                    {
                        properties[key.Substring ( "Property_".Length)] = value;
                    }
                    else if ( key.StartsWith ( "Role_" ) )
                    {
                        roles[key.Substring("Role_".Length)] = value;
                    }
                    line            = reader.ReadLine();
                }
                return new Token( properties, identityKey, roles.Values.ToList() );
            }
        }
    }

    /// <summary>
    /// Authenticates through the REST endpoint; password change is not supported.
    /// </summary>
    public class RestIdentityAuthority : ServiceModel.Security.IIdentityAuthority
    {
        #region Private members

        private readonly Uri _baseAddress;

        #endregion Private members

        #region Constructors and Finalizers

        public RestIdentityAuthority(Uri baseAddress)
        {
            _baseAddress = baseAddress;
        }

        #endregion Constructors and Finalizers

        #region Implementation of IIdentityAuthority

        public ServiceModel.Security.AuthenticationResponse Authenticate(ServiceModel.Security.AuthenticationMessage message)
        {
            var path = "REST/V1/IdentityProvider.aspx/Authenticate";
            // Uses the same relative resolution as GetRequestUri, so the base needs a trailing
            // slash to keep its last segment.
            var url = new UriBuilder(new Uri(_baseAddress, path));

            var query = HttpUtility.ParseQueryString(url.Query);
            query["FromApplication"] = ConfigurationManager.ApplicationKey;
            string domain;
            // Domain, Token.Scope and Token.ClientId are copied from the credentials into the
            // query when present. They are also written into the body below, along with every
            // other credential.
            if (message.UserCredentials != null && message.UserCredentials.TryGetValue("Domain", out domain))
            {
                query["Domain"] = domain;
            }
            // optional params for the OAUTH2 access is needed
            string scope;
            if (message.UserCredentials != null && message.UserCredentials.TryGetValue("Token.Scope", out scope))
                query["Token.Scope"] = scope;
            string clientId;
            if (message.UserCredentials != null && message.UserCredentials.TryGetValue("Token.ClientId", out clientId))
                query["Token.ClientId"] = clientId;
            url.Query = query.ToQueryString();
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url.Uri);
            httpWebRequest.Method = "POST";
            using (var writer = new System.IO.StreamWriter(httpWebRequest.GetRequestStream()))
            {
                // Body format: one Property_Method line, then one Credential_<key>=<value> line
                // per credential; for example, credential Domain=d1 becomes Credential_Domain=d1.
                writer.WriteLine("Property_Method=" + message.Method);
                if (message.UserCredentials != null)
                    foreach (var credential in message.UserCredentials)
                    {

                        writer.Write("Credential_");
                        writer.Write(credential.Key);
                        writer.Write("=");
                        writer.WriteLine(credential.Value);
                    }
                writer.Flush();
            }
			HttpWebResponse httpWebResponse = null;
			try
			{
				// GetResponse throws WebException for error statuses. The catch recovers the
				// response so a 400 body can still be read, and rethrows only when there is no
				// response at all, such as when the server could not be reached.
				httpWebResponse = (HttpWebResponse) httpWebRequest.GetResponse();
			}
			catch (WebException wex)
			{
				httpWebResponse = (HttpWebResponse)wex.Response;
				if (httpWebResponse == null)
					throw;
			}
			using (httpWebResponse)
			{
                Exception exception;
                if (httpWebResponse.StatusCode == HttpStatusCode.BadRequest && DeserializeException(httpWebResponse, out exception))
                {
                    throw exception;
                }

                if (httpWebResponse.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Authenticate call failed: " + ((int) httpWebResponse.StatusCode));
                }

                return DeserializeAuthenticationRespones(httpWebResponse);
            }
        }

        private ServiceModel.Security.AuthenticationResponse DeserializeAuthenticationRespones(HttpWebResponse response)
        {
            // Status stays UnknownError unless an AuthStatus line parses, ignoring case, to an
            // enum name; when several such lines parse, the last one wins.
            var status = ServiceModel.Security.AuthenticationResponseStatus.UnknownError;
            using (var stream = response.GetResponseStream())
            {
                using (var reader = new System.IO.StreamReader(stream))
                {
                    var props = new Dictionary<string, string>();
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        ServiceModel.Security.AuthenticationResponseStatus parsedStatus;
                        if (line.StartsWith("AuthStatus") && Enum.TryParse(line.Split('=')[1], true, out parsedStatus))
                        {
                            status = parsedStatus;
                        }
                        if (!line.StartsWith("Property_"))
                        {
                            continue;
                        }
                        var equalsIndex = line.IndexOf('=');
                        if (equalsIndex <= 0)
                        {
                            continue;
                        }
                        // 9 is the length of "Property_", and the key is the text between the
                        // prefix and the first '='. Example: "Property_Role= admin" gives
                        // props["Role"] = "admin". The prefix itself contains no '=', so
                        // equalsIndex is either -1 or at least 9, and the check above only skips
                        // lines with no '='.
                        var key = line.Substring(9, equalsIndex - 9);
                        var value = line.Substring(equalsIndex + 1);
                        props[key] = value.Trim();
                    }
                    return new ServiceModel.Security.AuthenticationResponse {Status = status, UserProperties = props};
                }
            }
        }

        /// <summary>
        /// Always throws; this authority only supports Authenticate.
        /// </summary>
        public ServiceModel.Security.ChangePasswordResponse ChangePassword(ServiceModel.Security.ChangePasswordMessage message)
        {
            throw new NotSupportedException();
        }

        #endregion Implementation of IIdentityAuthority

        #region Private methods

        /// <summary>
        /// On the first line starting with Message, sets a CommunicationException holding the text
        /// after that line's first '=', trimmed, and returns true. With no '=', IndexOf gives -1
        /// and the whole line is used. Any read error is swallowed and gives false, leaving the
        /// caller to report the status code. The response stream is consumed either way.
        /// </summary>
        private static bool DeserializeException(HttpWebResponse response, out Exception exception)
        {
            exception = null;
            try
            {
                using (var stream = response.GetResponseStream())
                {
                    using (var reader = new System.IO.StreamReader(stream))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (line.StartsWith("Message"))
                            {
                                exception =
                                    new System.ServiceModel.CommunicationException(
                                        line.Substring(line.IndexOf('=') + 1).Trim());
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }
            return false;
        }
        #endregion Private methods
    }
}

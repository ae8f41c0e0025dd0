/*
 * Collects the identity and authorization values that the REST clients turn into request headers.
 * CreateAuthData reads the identity key, client IP and authorization context from the execution
 * context's properties, and falls back to the principal's claims where a value is blank. It then
 * exchanges the identity key for one artifact through an identity-provider endpoint read from
 * configuration. The artifact, the UI culture and the role claim go into ArtifactData, which
 * WebRequestWrapper.ApplyAuthentication copies into headers. Each call makes a fresh POST to the
 * identity provider, and nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Security.Claims;

namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST
{
    public class AuthDataFactory : IAuthDataFactory
    {
        /// <summary>
        /// Holds the artifact together with the culture and active role that travel with it.
        /// </summary>
        public class ArtifactData
        {
            public string Artifact { get; set; }
            public string UICulture { get; set; }
            public string ActiveRoleId { get; set; }
        }

        /// <summary>
        /// Result of CreateAuthData, combining the artifact data with the authorization context and
        /// the client address.
        /// </summary>
        public class AuthData
        {
            public ArtifactData ArtifactData { get; set; }
            public string AuthorizationContext { get; set; }
            public string ClientIpAddr { get; set; }
        }
        
        private readonly IExecutionContext _executionContext;
        private readonly string _authorizationContext;

        public AuthDataFactory(string authorizationContext, IExecutionContext executionContext)
        {
            // A null execution context is replaced by a new ExecutionContext, so later calls can
            // read properties and the principal without null checks; a null or blank authorization
            // context is resolved on each call instead.
            _executionContext = executionContext ?? new ExecutionContext();
            _authorizationContext = authorizationContext;
        }

        public AuthData CreateAuthData()
        {
            // The identity key taken from properties wins; the claim lookup further down runs only
            // when this is blank.
            var identityKey = _executionContext.Properties.Get("Common.Welfare.IdentityKey");
            var clientIpAddr = _executionContext.Properties.Get("UserHostAddress");
            var authorizationContext = _authorizationContext;
            
            // UserHostAddress is preferred, and ClientIpAddr is read only when that is null or
            // empty; the result may still be null.
            if(string.IsNullOrEmpty(clientIpAddr))
                clientIpAddr = _executionContext.Properties.Get("ClientIpAddr");
            
            // The order of lookup is the constructor value, then the principal's claim, then the
            // execution context property; Single throws InvalidOperationException if the principal
            // carries the claim more than once.
            if(string.IsNullOrWhiteSpace(authorizationContext))
                authorizationContext = _executionContext.CurrentPrincipal.HasClaim(c => c.Type == "http://schemas.welfarelabs.net/2013/03/identity/claims/authorizationContext") ?
                    _executionContext.CurrentPrincipal.GetClaims().Single(c => c.Type == "http://schemas.welfarelabs.net/2013/03/identity/claims/authorizationContext").Value
                    : _executionContext.Properties.Get("PRIVITIA.Welfare.Common.ServiceModel.Security/AuthorizationContext");
            
            // Unlike the authorization context lookup, First is used here, so duplicate
            // identity-key claims are tolerated and the first one wins.
            if(string.IsNullOrWhiteSpace(identityKey))
                if(_executionContext.CurrentPrincipal.HasClaim(c => c.Type == "http://schemas.welfarelabs.net/2013/03/identity/claims/identitykey"))
                    identityKey = _executionContext.CurrentPrincipal.GetClaims().First(c => c.Type == "http://schemas.welfarelabs.net/2013/03/identity/claims/identitykey").Value;

            // Thrown before any network call, so no artifact is ever requested without a key.
            if (string.IsNullOrEmpty(identityKey))
                throw new ApplicationException("AuthenticatedMessageFactory: missing identity key");

            return new AuthData
            {
                ArtifactData = CreateArtifactData(identityKey),
                AuthorizationContext = authorizationContext,
                ClientIpAddr = clientIpAddr
            };
        }

        /// <summary>
        /// Asks for exactly one artifact; if the reply contains no matching line, Artifact stays an
        /// empty string rather than null.
        /// </summary>
        private ArtifactData CreateArtifactData(string identityKey)
        {
            var artifact = string.Empty;
            var artifacts = CreateArtifacts(identityKey, 1);

            if (artifacts.Count > 0)
            {
                artifact = artifacts[0];
            }

            var roleId = string.Empty;

            // The role is read only from a ClaimsPrincipal, and only the first claim of type
            // "role" is used; otherwise ActiveRoleId stays empty.
            if (_executionContext.CurrentPrincipal is System.Security.Claims.ClaimsPrincipal principal)
            {
                var roleClaim = principal.Claims.FirstOrDefault(c => c.Type == "role");

                if (roleClaim is object)
                {
                    roleId = roleClaim.Value;
                }
                
            }

            // UICulture is the culture's name from ToString, such as "en-US".
            return new ArtifactData
            {
                Artifact = artifact,
                UICulture = _executionContext.CurrentUICulture.ToString(),
                ActiveRoleId = roleId
            };
        }

        /// <summary>
        /// Cuts the configured address at the "/V1/IdentityProvider.svc" segment, so a value like
        /// ".../Identity/V1/IdentityProvider.svc" becomes
        /// ".../Identity/REST/V1/IdentityProvider.aspx/createartifact/&lt;key&gt;/1"; if the
        /// segment is absent, the whole address is used with its slashes trimmed.
        /// </summary>
        private List<string> CreateArtifacts(string identityKey, int requestedCount)
        {
            var uri = ConfigurationManager.GetReader(ConfigurationManager.SystemDomain).ReadUri("mak://clyde").ToString();
            var protocolIndex = uri.IndexOf("/V1/IdentityProvider.svc");
            
            if (protocolIndex > 0)
                uri = uri.Substring(0, protocolIndex);
            
            uri = uri.Trim('/') + "/REST/V1/IdentityProvider.aspx/createartifact/" + identityKey + "/" + requestedCount;

            var request = WebRequest.Create(uri);

            // A POST with an explicitly empty body, since nothing is written to the request
            // stream.
            request.Method = "POST";
            request.ContentLength = 0;

            using (var response = request.GetResponse())
            using (var sr = new StreamReader(response.GetResponseStream()))
            {
                var artifacts = new List<string>();

                // Reading stops at the end of the stream or at the first empty line, so lines
                // after a blank line are never examined.
                for (var line = sr.ReadLine(); !string.IsNullOrEmpty(line); line = sr.ReadLine())
                {
                    // A line such as "Artifact_1=abc=" yields "abc=", because the second group
                    // takes the rest of the line; lines without the pattern are skipped.
                    var match = Regex.Match(line, @"(Artifact_\d+)=(.*)");

                    if (!match.Success)
                        continue;

                    var artifact = match.Groups[2].Value;

                    artifacts.Add(artifact);
                }

                return artifacts;
            }
        }
    }
}

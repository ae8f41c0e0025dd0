// Stand-in for the identity provider's state (a sign-in service, not part of this project), as 009's
// IdP clients use it: identities and principals created from the properties they are sent, artifacts
// that each resolve once to their identity, access and refresh tokens signed with a key made at start,
// and the users given at start that Authenticate answers from. All in memory.
// Identity keys and artifacts are 009's Scrambler text "<kind>0<mak>0<id>", so that the clients find
// this provider again through the meta address key (Public.Address.<mak>); tokens are 001's AccessToken.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Common.ServiceModel.Security;
using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;

namespace IdentityProvider
{
    /// <summary>A refused request: the error id and message the clients get in their fault or REST answer.</summary>
    public class IdentityProviderException : Exception
    {
        public int ErrorId { get; }

        public IdentityProviderException(int errorId, string message) : base(message)
        {
            ErrorId = errorId;
        }
    }

    public class IdentityStore
    {
        /// <summary>The error id of a refused token: 012's AccessTokenHandler answers 300 with "not authorized".</summary>
        public const int InvalidToken = 300;

        private class Identity
        {
            public string DomainId;
            public bool IsPrincipal;
            public Dictionary<string, string> Properties;
        }

        private class Artifact
        {
            public string IdentityKey;
            public DateTime Expires;
        }

        private class User
        {
            public string Password;
            public string[] Roles;
        }

        private readonly object _lock = new object();
        private readonly Dictionary<string, Identity> _identities = new Dictionary<string, Identity>();
        private readonly Dictionary<string, Artifact> _artifacts = new Dictionary<string, Artifact>();
        private readonly Dictionary<string, User> _users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        private readonly byte[] _tokenKey = new byte[32];

        /// <summary>The meta address key under which the clients find this provider; no '0', '-' or '.' in it.</summary>
        public string Mak { get; }

        public IdentityStore(string mak)
        {
            if (string.IsNullOrEmpty(mak) || mak.IndexOfAny(new[] { '0', '-', '.', '/' }) >= 0)
                throw new ArgumentException("The meta address key must be a plain name without '0', '-', '.' or '/': " + mak);
            Mak = mak;
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(_tokenKey);
        }

        public void AddUser(string name, string password, string[] roles)
        {
            lock (_lock) _users[name] = new User { Password = password, Roles = roles };
        }

        private string NewKey(string kind)
        {
            return Scrambler.Scramble(kind + "0" + Mak + "0" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Keeps the properties under a new identity key, with the domain it is made for as its Domain unless one is
        /// given, so that its token names the domain; a principal is the same, marked as such.
        /// </summary>
        public string CreateIdentity(string domainId, Dictionary<string, string> properties, bool principal)
        {
            var key = NewKey(principal ? "P" : "I");
            var kept = new Dictionary<string, string>(properties ?? new Dictionary<string, string>());
            if (!string.IsNullOrEmpty(domainId) && !kept.ContainsKey("Domain"))
                kept["Domain"] = domainId;
            lock (_lock)
                _identities[key] = new Identity { DomainId = domainId, IsPrincipal = principal, Properties = kept };
            return key;
        }

        public bool ExistsIdentity(string identityKey)
        {
            lock (_lock) return identityKey != null && _identities.ContainsKey(identityKey);
        }

        public void RemoveIdentity(string identityKey)
        {
            lock (_lock)
            {
                if (identityKey == null || !_identities.Remove(identityKey))
                    throw new IdentityProviderException((int)ErrorId.InvalidArgument, "No identity with the key " + identityKey);
            }
        }

        /// <summary>
        /// New artifacts for the identity key, each resolvable once (within the lifetime when one is given).
        /// The identity is looked up when an artifact is resolved.
        /// </summary>
        public string[] CreateArtifacts(string identityKey, int number, int lifetimeMilliseconds = 0)
        {
            if (string.IsNullOrEmpty(identityKey) || number < 0)
                throw new IdentityProviderException((int)ErrorId.InvalidArgument, "An artifact needs an identity key and a number of artifacts not below 0.");
            var expires = lifetimeMilliseconds > 0 ? DateTime.UtcNow.AddMilliseconds(lifetimeMilliseconds) : DateTime.MaxValue;
            var artifacts = new string[number];
            lock (_lock)
            {
                for (var i = 0; i < number; i++)
                {
                    artifacts[i] = NewKey("A");
                    _artifacts[artifacts[i]] = new Artifact { IdentityKey = identityKey, Expires = expires };
                }
            }
            return artifacts;
        }

        /// <summary>The token of the artifact's identity; the artifact is used up, a second resolve is refused.</summary>
        public Token ResolveArtifact(string artifact)
        {
            lock (_lock)
            {
                Artifact found;
                if (artifact == null || !_artifacts.TryGetValue(artifact, out found))
                    throw new IdentityProviderException((int)ErrorId.ArtifactDoesntExist, "The artifact does not exist or has been resolved.");
                _artifacts.Remove(artifact);
                if (found.Expires < DateTime.UtcNow)
                    throw new IdentityProviderException((int)ErrorId.ArtifactDoesntExist, "The artifact has expired.");
                Identity identity;
                if (!_identities.TryGetValue(found.IdentityKey, out identity))
                    throw new IdentityProviderException((int)ErrorId.ArtifactDoesntExist, "The identity of the artifact does not exist.");
                var properties = new Dictionary<string, string>(identity.Properties);
                return new Token(properties, found.IdentityKey, Roles(properties));
            }
        }

        private static List<string> Roles(IReadOnlyDictionary<string, string> properties)
        {
            string roles;
            return properties.TryGetValue("Roles", out roles)
                ? roles.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList()
                : new List<string>();
        }

        /// <summary>
        /// A signed token carrying the properties it is asked for, with the domain, client, scope and
        /// expiry written into it.
        /// </summary>
        public string CreateToken(string domainId, string clientId, TimeSpan lifetime, Dictionary<string, string> properties, string scope, bool refresh)
        {
            var payload = new Dictionary<string, string>(properties ?? new Dictionary<string, string>());
            payload["Domain"] = domainId ?? string.Empty;
            payload["Token.ClientId"] = clientId ?? string.Empty;
            payload["Token.Expires"] = DateTime.UtcNow.Add(lifetime).Ticks.ToString();
            payload["Token.Scope"] = scope ?? string.Empty;
            if (refresh)
                payload["Token.Refresh"] = bool.TrueString;
            else
                payload.Remove("Token.Refresh");
            return new AccessToken(payload, _tokenKey, Mak).ToString();
        }

        /// <summary>
        /// The token's properties when this provider signed it, it is of the kind asked for, has not
        /// expired and was issued for the domain, scope and client asked for (where they are given).
        /// </summary>
        public Token VerifyToken(string token, string domainId, string scope, string clientId, bool refresh)
        {
            AccessToken parsed;
            if (!AccessToken.TryParse((token ?? string.Empty).Trim(), _tokenKey, out parsed))
                throw new IdentityProviderException(InvalidToken, "Invalid access token.");
            var payload = parsed.Payload;
            string value;
            if (payload.ContainsKey("Token.Refresh") != refresh)
                throw new IdentityProviderException(InvalidToken, refresh ? "Not a refresh token." : "Not an access token.");
            if (parsed.Expires < DateTime.UtcNow)
                throw new IdentityProviderException(InvalidToken, "The token has expired.");
            if (!string.IsNullOrEmpty(domainId) && payload.TryGetValue("Domain", out value) && value != domainId)
                throw new IdentityProviderException(InvalidToken, "The token is not issued for the domain " + domainId + ".");
            if (!string.IsNullOrEmpty(scope) && !(payload.TryGetValue("Token.Scope", out value) ? value : string.Empty).Split(' ').Contains(scope))
                throw new IdentityProviderException(InvalidToken, "The token is not issued for the scope " + scope + ".");
            if (!string.IsNullOrEmpty(clientId) && payload.TryGetValue("Token.ClientId", out value) && value != clientId)
                throw new IdentityProviderException(InvalidToken, "The token is not issued for the client " + clientId + ".");
            var properties = payload.ToDictionary(p => p.Key, p => p.Value);
            string identityKey;
            properties.TryGetValue("Common.Welfare.IdentityKey", out identityKey);
            return new Token(properties, identityKey ?? string.Empty, Roles(payload));
        }

        /// <summary>
        /// Success with the user's properties when the credentials UserId and Password are those of a user
        /// given at start; Failure otherwise.
        /// </summary>
        public AuthenticationResponse Authenticate(string method, Dictionary<string, string> credentials)
        {
            credentials = credentials ?? new Dictionary<string, string>();
            string userId, password, domain;
            credentials.TryGetValue("UserId", out userId);
            credentials.TryGetValue("Password", out password);
            credentials.TryGetValue("Domain", out domain);
            User user;
            lock (_lock)
            {
                if (userId == null || !_users.TryGetValue(userId, out user) || user.Password != password)
                    return new AuthenticationResponse { Status = AuthenticationResponseStatus.Failure, UserProperties = new Dictionary<string, string>() };
            }
            var properties = new Dictionary<string, string>
            {
                { "Identity", userId },
                { "UserId", userId },
                { "Roles", string.Join(",", user.Roles) },
                { "IdpMethod", method ?? string.Empty },
            };
            if (domain != null)
                properties["Domain"] = domain;
            return new AuthenticationResponse { Status = AuthenticationResponseStatus.Success, UserProperties = properties };
        }

        /// <summary>Sets a user's new password when the old one is right.</summary>
        public ChangePasswordResponseStatus ChangePassword(Dictionary<string, string> userProperties, string oldPassword, string newPassword)
        {
            string userId = null;
            if (userProperties != null && !userProperties.TryGetValue("UserId", out userId))
                userProperties.TryGetValue("Identity", out userId);
            lock (_lock)
            {
                User user;
                if (userId == null || !_users.TryGetValue(userId, out user) || user.Password != oldPassword)
                    return ChangePasswordResponseStatus.Failure;
                user.Password = newPassword;
                return ChangePasswordResponseStatus.Success;
            }
        }
    }
}

/*
 * Creates and validates tokens for a single domain, which must be given and must not be the system
 * domain. Creation stamps the caller's payload with domain, expiry, client, scope and
 * refresh-marker claims, picks the JWT or AccessToken format from the domain's configuration on
 * each call, and reports the outcome to the audit log. Validation parses the string first as a JWT
 * and then as an AccessToken with the domain's key, then checks token kind, expiry, domain, scope
 * and client in that order, throwing an Unauthorized CommonException at the first failure.
 */
namespace PRIVITIA.Welfare.Common.Security
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;

	using PRIVITIA.Welfare.Common.Configuration;

	public class TokenHandler : ITokenHandler
	{
		private static readonly char[] ScopeSeparator = { ' ' };

        private readonly ITokenAuditLog _auditLog;
        private readonly string _domainId;

        public TokenHandler(IConfigurationDomain domain, ITokenAuditLog auditLog = null)
            : this(domain?.DomainId, auditLog)
        {
        }

        public TokenHandler(IExecutionContext context, ITokenAuditLog auditLog = null)
            : this(context?.CurrentDomain, auditLog)
        {
        }

        public TokenHandler(string domainId, ITokenAuditLog auditLog = null)
		{
			if (string.IsNullOrEmpty(domainId))
			{
				throw new CommonException<TokenHandler>("Domain ID is required.");
			}

			// Compared ordinally and case-sensitively, so only the exact system domain id is
			// refused here.
			if (string.Equals(domainId, ConfigurationManager.SystemDomainId))
			{
				throw new CommonException<TokenHandler>("Create or validate token for system domain are not allowed.");
			}

			this._domainId = domainId;
			this._auditLog = auditLog ?? NullTokenAuditLog.Instance;
		}

		private bool UseJwtTokenFormat
		{
			get
			{
                // Read on every call, so a configuration change applies to the next token; the
                // TryGetBool result is ignored and only the out value is used.
                ConfigurationManager.GetReader(this._domainId ?? ConfigurationManager.SystemDomainId)
					.TryGetBool("Common.Services.IdentityProvider.Token.UseJwtFormat", out bool useJwtFormat);
                return useJwtFormat;
			}
		}

		public virtual string CreateAccessToken(string clientId, TimeSpan lifetime, IDictionary<string, string> payload, string scope, string mak)
		{
			return this.CreateToken(clientId, lifetime, payload, scope, mak, isRefreshToken: false);
		}

		public virtual string CreateRefreshToken(string clientId, TimeSpan lifetime, IDictionary<string, string> payload, string scope, string mak)
		{
			return this.CreateToken(clientId, lifetime, payload, scope, mak, isRefreshToken: true);
		}

		public virtual IReadOnlyDictionary<string, string> ValidateAccessToken(string accessToken, string scope, string clientId = null)
		{
			return this.ValidateToken(accessToken, scope, clientId, isRefreshToken: false);
		}

		public virtual IReadOnlyDictionary<string, string> ValidateRefreshToken(string refreshToken, string scope, string clientId = null)
		{
			return this.ValidateToken(refreshToken, scope, clientId, isRefreshToken: true);
		}

		private string CreateToken(string clientId, TimeSpan lifetime, IDictionary<string, string> payload, string scope, string mak, bool isRefreshToken)
		{
			if (string.IsNullOrEmpty(clientId))
			{
				throw new CommonException<TokenHandler>("Client ID is required.");
			}

			DateTimeOffset now = DateTimeOffset.UtcNow;
			DateTimeOffset expires = now.Add(lifetime);

			// A null payload is replaced by a new dictionary; a supplied one is modified in place,
			// so the caller sees the claims added below.
			payload = payload ?? new Dictionary<string, string>();

			// Add or overwrite provided required claims
			payload["domain_id"] = this._domainId;
			// Expiry is written twice from the same instant: Unix seconds for "exp" and UTC ticks
			// for "Token.Expires". With a one-hour lifetime, both point one hour after now.
			payload["exp"] = expires.ToUnixTimeSeconds().ToString();

			// Add or overwrite custom claims
			payload["Domain"] = this._domainId;
			payload["Token.ClientId"] = clientId;
			payload["Token.Expires"] = expires.Ticks.ToString();
			payload["Token.Scope"] = scope ?? string.Empty;

            if (isRefreshToken)
			{
				payload["Token.Refresh"] = bool.TrueString;
			}
			else
			{
				// Drops any marker the caller passed in, because ValidateAccessToken rejects
				// tokens that carry it.
				payload.Remove("Token.Refresh");
			}

			return this.CreateToken(payload, mak, isRefreshToken);
		}

		private string CreateToken(IDictionary<string, string> payload, string mak, bool isRefreshToken)
		{
			// Get the logging method reference beforehand so the reference is safe in a thread
			Action<bool, IReadOnlyDictionary<string, string>, string> logMethod = this.GetAuditLogAction(isRefreshToken);
			try
			{
				string token = this.UseJwtTokenFormat
					? new Jwt(payload, this._domainId).ToString()
					: new AccessToken(payload, this._domainId, mak).ToString();
				logMethod(arg1: true, new ReadOnlyDictionary<string, string>(payload), token);
				return token;
			}
			catch (Exception)
			{
				logMethod(arg1: false, new ReadOnlyDictionary<string, string>(payload), null);

				throw;
			}
		}

		private IReadOnlyDictionary<string, string> ValidateToken(string token, string scope, string clientId, bool isRefreshToken)
		{
			IReadOnlyDictionary<string, string> payload = this.GetPayload(token);

			// The kind checks run first, so a refresh token passed to ValidateAccessToken, or the
			// reverse, fails before expiry or scope are looked at.
			if (isRefreshToken && !IsRefreshToken(payload))
			{
				throw new CommonException<TokenHandler>("Invalid refresh token.", (int)StatusCode.Unauthorized);
			}

			if (!isRefreshToken && IsRefreshToken(payload))
			{
				throw new CommonException<TokenHandler>("Invalid access token.", (int)StatusCode.Unauthorized);
			}

			if (HasExpired(payload))
			{
				throw new CommonException<TokenHandler>("Token has expired.", (int)StatusCode.Unauthorized);
			}

			if (!IsSameDomain(payload, this._domainId))
			{
				throw new CommonException<TokenHandler>("Token are not authorized for this domain.", (int)StatusCode.Unauthorized);
			}

			if (!IsInScope(payload, scope))
			{
				throw new CommonException<TokenHandler>("Token are not authorized for this scope.", (int)StatusCode.Unauthorized);
			}

			if (!IsSameClient(payload, clientId))
			{
				throw new CommonException<TokenHandler>("Token are not authorized for this client.", (int)StatusCode.Unauthorized);
			}

			return payload;
		}

		private Action<bool, IReadOnlyDictionary<string, string>, string> GetAuditLogAction(bool isRefreshToken)
		{
			if (isRefreshToken)
			{
				return this._auditLog.CreateRefreshToken;
			}
			else
			{
				return this._auditLog.CreateAccessToken;
			}
		}

		private IReadOnlyDictionary<string, string> GetPayload(string token)
		{
			// Both formats are tried with the same domain key; a string that neither parses nor
			// verifies ends in the Unauthorized exception below.
			if (Jwt.TryParse(token, this._domainId, out Jwt jwt))
			{
				return jwt.Payload;
			}

			if (AccessToken.TryParse(token, this._domainId, out AccessToken accessToken))
			{
				return accessToken.Payload;
			}

			throw new CommonException<TokenHandler>("Invalid token.", (int)StatusCode.Unauthorized);
		}

		private static bool HasExpired(IReadOnlyDictionary<string, string> payload)
		{
			DateTime expires;

			// "exp" in Unix seconds wins over "Token.Expires" ticks; if neither parses, MinValue
			// makes the token count as expired.
			if (long.TryParse(TryGetValue(payload, "exp"), out long expire))
			{
				expires = DateTimeOffset.FromUnixTimeSeconds(expire).DateTime;
			}
			else if (long.TryParse(TryGetValue(payload, "Token.Expires"), out long expires1))
			{
				expires = new DateTime(expires1);
			}
			else
			{
				expires = DateTime.MinValue;
			}

			// The check is strict, so at exactly the expiry instant the token is still valid.
			// Example: a 30-minute token checked 31 minutes after creation returns true.
			return DateTime.UtcNow > expires;
		}

		private static bool IsRefreshToken(IReadOnlyDictionary<string, string> payload)
		{
			// Matched case-insensitively, so "True" and "true" both mark a refresh token.
			return string.Equals(TryGetValue(payload, "Token.Refresh"), bool.TrueString, StringComparison.OrdinalIgnoreCase);
		}

		private static bool IsSameClient(IReadOnlyDictionary<string, string> payload, string clientId)
		{
			// A null or empty clientId skips the check; otherwise the stored client id must match
			// exactly, case included.
			return string.IsNullOrEmpty(clientId) || string.Equals(TryGetValue(payload, "Token.ClientId"), clientId);
		}

		// The domain of the given token is correct
		private static bool IsSameDomain(IReadOnlyDictionary<string, string> payload, string domainId)
		{
			string domain = TryGetValue(payload, "domain_id");
			if (string.IsNullOrEmpty(domain))
			{
				// backward compatibility
				domain = TryGetValue(payload, $"http://schemas.zaltaria.net/2013/03/identity/claims/domainid");
			}

			if (string.IsNullOrEmpty(domain))
			{
				// backward compatibility
				domain = TryGetValue(payload, "Domain");
			}

			// Claims are tried as domain_id, then the older schema-style claim, then Domain; when
			// none is present the value stays null, which never equals the non-empty handler
			// domain.
			return string.Equals(domain, domainId, StringComparison.OrdinalIgnoreCase);
		}

		private static bool IsInScope(IReadOnlyDictionary<string, string> payload, string scope)
		{
			// Every requested scope word must appear in the token's scope. Example: with token
			// scope "read write", a request for "read" passes and "read admin" fails, while an
			// empty or null request always passes because the empty set is a subset of any set.
			return IsSubsetOf(SplitScope(scope), SplitScope(TryGetValue(payload, "Token.Scope")));
		}

		private static IEnumerable<string> SplitScope(string scope) => (scope ?? string.Empty).Split(ScopeSeparator, StringSplitOptions.RemoveEmptyEntries);

		private static bool IsSubsetOf<T>(IEnumerable<T> a, IEnumerable<T> b) =>
			new HashSet<T>(a ?? Enumerable.Empty<T>()).IsSubsetOf(new HashSet<T>(b ?? Enumerable.Empty<T>()));

		private static string TryGetValue(IReadOnlyDictionary<string, string> payload, string key)
        {
            return payload != null && payload.TryGetValue(key, out string value) ? value : null;
        }
    }

}

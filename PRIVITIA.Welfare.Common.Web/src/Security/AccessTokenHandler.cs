/*
 * Authenticates a request by bearer token when a setting for the current security runtime context
 * turns it on. The token is read from the Authorization header, or else from a cookie. It is
 * verified against the union of the common and application scopes, then checked by the injected
 * validation delegate. On success, an identity key is written into the token's properties before
 * those properties go to the injected context action. Refusals go through the injected log
 * delegate, and any token error other than ErrorId 300 propagates to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.MemoryCache.Client;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;

namespace PRIVITIA.Welfare.Common.Web.Security
{
	class AccessTokenHandler : IAccessTokenHandler
	{
		private readonly IConfigurationDomain _domain;
		private readonly Action<Dictionary<string, string>, IHttpContext> _addTokenToContextAction;
		private readonly Action<IHttpContext, Dictionary<string, string>, string> _logAndReturnNotAuthorizedAction;
		/// <summary>
		/// Receives the request and the token properties, which are null when the token is null,
		/// and decides whether the token is accepted.
		/// </summary>
		private readonly Func<IHttpContext, Dictionary<string, string>, bool> _validateFunc;

		public AccessTokenHandler (IConfigurationDomain domain, Func<IHttpContext, Dictionary<string, string>, bool> validateFunc, Action<Dictionary<string, string>, IHttpContext> addTokenToContextAction, Action<IHttpContext, Dictionary<string, string>, string> logAndReturnNotAuthorizedAction)
		{
			_domain = domain ?? throw new ArgumentNullException(nameof(domain));
			_validateFunc = validateFunc ?? throw new ArgumentNullException(nameof(validateFunc));
			_addTokenToContextAction = addTokenToContextAction ?? throw new ArgumentNullException(nameof(addTokenToContextAction));
			_logAndReturnNotAuthorizedAction = logAndReturnNotAuthorizedAction ?? throw new ArgumentNullException(nameof(logAndReturnNotAuthorizedAction));
		}

		/// <summary>
		/// GetReader is called on every access, and no reader is stored in this class.
		/// </summary>
		private IConfigurationReader2 ConfigurationReader => ConfigurationManager.GetReader(_domain);

		private IEnumerable<string> RequiredApplicationScope => SplitScope(GetApplicationRequiredScope());

		private IEnumerable<string> RequiredCommonScope => SplitScope(GetCommonRequiredScope());

		/// <summary>
		/// Common scopes come first and Union drops duplicates, so common "read write" with
		/// application "write admin" gives "read write admin"; if neither is set, the result is an
		/// empty string.
		/// </summary>
		private string RequiredScope => string.Join(" ", RequiredCommonScope.Union(RequiredApplicationScope).Distinct());

		private bool TokenAuthenticationEnabled
		{
			get
			{
				// The success flag is ignored and the out value is returned as it is.
				ConfigurationReader.TryGetBool(GetTokenAuthenticationEnabledSetting(), out var value);

				return value;
			}
		}

		/// <summary>
		/// Returns false only when the feature is off or no token was found; once a token is
		/// processed it returns true, even if the token was refused.
		/// </summary>
		public bool Handle(IHttpContext context)
		{
			if (!TokenAuthenticationEnabled)
			{
				return false;
			}

			string accessToken = GetAccessToken(context);

			if (string.IsNullOrEmpty(accessToken))
			{
				return false;
			}

			try
			{
				var tokenService = new TokenService(_domain, null);

				Token token = tokenService.VerifyAccessToken(accessToken, RequiredScope);

				if (Validate(context, token))
				{
					// The identity key must be added before the properties are handed to the
					// context action, so the action can see it.
					AddAndCacheIdentityKey(token);
					AddTokenToContext(token, context);
				}
				else
				{
					LogAndReturnNotAuthorized(context, "Invalid access token.");
				}
			}
			catch (CommonException<TokenService> ce)
			{
				// Other error ids from verification are rethrown unchanged; only 300 becomes a
				// refusal carrying the exception message.
				if (ce.ErrorId != 300)
				{
					throw;
				}

				LogAndReturnNotAuthorized(context, ce.Message);
			}

			return true;
		}

		private void AddAndCacheIdentityKey (Token token)
		{
			var cache = GetIdentityKeyCache();
			string cacheKey = GetIdentityKeyCacheKey(token);
			// A missing entry or a non-string value comes back as null, which counts as invalid.
			string identityKey = cache.Get(cacheKey) as string;

			if (!IsIdentityKeyValid(identityKey))
			{
				identityKey = CreateIdentity(token);

				// The cache is written only when a new key is created, so a valid cached key is
				// left as it is.
				cache.Set(cacheKey, identityKey, cache.DefaultExpiration);
			}
			
			token.Properties["Common.Welfare.IdentityKey"] = identityKey;
		}

		private void AddTokenToContext (Token token, IHttpContext context)
		{
			_addTokenToContextAction(token.Properties, context);
		}

		private string CreateIdentity (Token token)
		{
			var identityFactory = new IdentityFactory(_domain);
			var uri = ConfigurationReader.ReadUri("Common.Web.IDP.IdentityProviderUri");

			return identityFactory.CreateIdentity(uri.ToString(), token.Properties);
		}

		private string GetApplicationRequiredScope()
		{
			string settingApplicationName = $"{ConfigurationManager.ApplicationKey}.IDP.Token.RequiredScope";
			ConfigurationReader.TryGetString(settingApplicationName, out string value);

			return value;
		}

		private static string GetAccessToken(IHttpContext context)
		{
			string authorization = context.Request.Headers["Authorization"] ?? string.Empty;
			// The prefix match ignores case and the rest is trimmed, so "bearer abc " yields
			// "abc", while "Basic xyz" yields empty and falls back to the cookie.
			string token = authorization.StartsWith("Bearer", StringComparison.OrdinalIgnoreCase) ? authorization.Substring("Bearer".Length).Trim() : string.Empty;

			if (string.IsNullOrEmpty(token))
			{
				// An absent cookie gives null, which Handle treats as no token.
				token = context.Request.Cookies.Get("Authorization.Bearer")?.Value;
			}

			return token;
		}

		private ICache2 GetIdentityKeyCache ()
		{
			// A new wrapper is built on each call, scoped by the domain id.
			return new MemoryCache.Client.CacheWrap(_domain.DomainId);
		}

		private static string GetIdentityKeyCacheKey (Token token)
		{
			string type = typeof(AccessTokenHandler).FullName;
			string actor = token?.Properties?.Get("Actor");
			string loa = token?.Properties?.Get("LOA");
			string personId = token?.Properties?.Get("PersonId");
			string userId = token?.Properties?.Get("UserId");

			// Missing properties become empty segments, so only UserId "u1" encodes "|||u1" before
			// Base64; the result is prefixed with "==" and the class's full name.
			return $"=={type},{Utilities.Base64Utility.ToBase64String($"{actor}|{loa}|{personId}|{userId}")}";
		}

		private string GetCommonRequiredScope ()
		{
			string settingCommonName = $"Common.Web.IDP.Token.RequiredScope";
			ConfigurationReader.TryGetString(settingCommonName, out string value);

			return value;
		}

		private string GetTokenAuthenticationEnabledSetting ()
		{
			var context = SecurityRuntimeContext.GetCurrent();

			// The setting name embeds the current runtime context, so enabling can differ between
			// contexts.
			return $"Common.Web.IDP.Token.RuntimeContext.{context}.Enabled";
		}

		private bool IsIdentityKeyValid (string identityKey)
		{
			if (string.IsNullOrEmpty(identityKey))
			{
				return false;
			}

			try
			{
				var identityFactory = new IdentityFactory(_domain);
				return identityFactory.ExistsIdentity(identityKey);
			}
			catch (CommonException<IdentityFactory> ce) when (ce.ErrorId == 1)
			{
				// This identity does not exist anymore.
				return false;
			}
		}

		private void LogAndReturnNotAuthorized (IHttpContext context, string message)
		{
			// A new empty dictionary is passed each time, not the token's properties.
			_logAndReturnNotAuthorizedAction(context, new Dictionary<string, string>(), message);
		}

		private static IEnumerable<string> SplitScope (string scope)
		{
			// Runs of spaces collapse, so "read  write" gives "read" and "write", and null gives
			// no scopes.
			return (scope ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		}

		private bool Validate (IHttpContext context, Token token)
		{
			return _validateFunc(context, token?.Properties);
		}
	}
}

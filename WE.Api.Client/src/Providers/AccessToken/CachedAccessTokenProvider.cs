/*
 * Decorates an access token provider with a per-domain cache. On a hit, Get returns the cached
 * token. On a miss, it asks the inner provider and stores the result until slightly before its
 * lifetime ends. The cache key combines the domain, the caller's actor, level-of-assurance, person
 * and user claims, the client id and the scope, so tokens are never shared across these
 * identities.
 */
using System;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Interfaces;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;
using PRIVITIA.Welfare.Common.Utilities;
using WE.Api.Common.Extensions;
using WE.Cache;

namespace WE.Api.Client.Providers.AccessToken
{
	public class CachedAccessTokenProvider : AccessTokenProviderDecorator
	{
		private readonly IProvider<IGlobalCache<string>, IConfigurationDomain> _cacheProvider;
		private readonly IProvider<IExecutionContext> _contextProvider;
		/// <summary>
		/// This holds either a fixed lifetime or a read of this instance cast to
		/// IProvider&lt;TimeSpan&gt;.
		/// </summary>
		private readonly Func<TimeSpan> _lifetimeProvider;
		private readonly string _clientId;
		private readonly string _scope;

		/// <summary>
		/// This uses a new AbsoluteLocalCache named by the domain id and a token service built
		/// without a URI.
		/// </summary>
		public CachedAccessTokenProvider(string clientId, TimeSpan lifetime, string scope = null)
			: this(new DefaultCacheProvider(), new ExecutionContextProvider(), new TokenServiceProvider(), clientId, lifetime, scope)
		{ }

		public CachedAccessTokenProvider(IAccessTokenProvider accessTokenProvider)
			: this(new DefaultCacheProvider(), new ExecutionContextProvider(), accessTokenProvider)
		{ }

		public CachedAccessTokenProvider(IProvider<IGlobalCache<string>, IConfigurationDomain> cacheProvider, IProvider<IExecutionContext> contextProvider, IProvider<ITokenService, IConfigurationDomain> tokenServiceProvider, string clientId, TimeSpan lifetime, string scope = null)
			: this(cacheProvider, contextProvider, new AccessTokenProvider(contextProvider, tokenServiceProvider, clientId, lifetime, scope))
		{
			// The chained constructor has already run and set a cast-based lifetime reader. This
			// line overwrites it with the fixed lifetime. Client id and scope are set only here,
			// so with the other constructors they stay null and their key segments are empty.
			_lifetimeProvider = () => lifetime;
			_clientId = clientId;
			_scope = scope;
		}

		public CachedAccessTokenProvider(IProvider<IGlobalCache<string>, IConfigurationDomain> cacheProvider, IProvider<IExecutionContext> contextProvider, IAccessTokenProvider accessTokenProvider)
			: base(accessTokenProvider)
		{
			_cacheProvider = cacheProvider ?? throw new ArgumentNullException(nameof(cacheProvider));
			_contextProvider = contextProvider ?? throw new ArgumentNullException(nameof(contextProvider));
			_lifetimeProvider = ((IProvider<TimeSpan>)this).Get;
		}

		public override string Get()
		{
			var cache = this.GetCache();
			var cacheKey = this.GetCacheKey();

			// A null or empty cached value counts as a miss.
			var accessToken = cache.Peek(cacheKey);
			if (!string.IsNullOrEmpty(accessToken))
			{
				return accessToken;
			}

			accessToken = base.Get();

			var cacheExpiration = this.GetCacheExpiration();
			// A non-positive margin skips caching. With a 3-second lifetime, the expiry falls 2
			// seconds in the past, so the token is returned but not stored.
			if (cacheExpiration > DateTime.UtcNow)
			{
				cache.Push(cacheKey, accessToken, cacheExpiration);
			}
			return accessToken;
		}

		private IGlobalCache<string> GetCache()
			=> GetCache(_contextProvider.Get().CurrentDomain);

		protected virtual IGlobalCache<string> GetCache(IConfigurationDomain domain)
			=> _cacheProvider.Get(domain);

		private DateTime GetCacheExpiration()
			=> GetCacheExpiration(_lifetimeProvider.Invoke());

		/// <summary>
		/// The cache entry expires 5 seconds before the lifetime ends. For example, a 10-minute
		/// lifetime is cached for 9 minutes 55 seconds.
		/// </summary>
		protected virtual DateTime GetCacheExpiration(TimeSpan lifetime)
			=> DateTime.UtcNow.Add(lifetime - TimeSpan.FromSeconds(5));

		protected virtual string GetCacheKey()
		{
			var accessTokenType = typeof(CachedAccessTokenProvider).FullName;
			var context = _contextProvider.Get();

			var domainId = context?.CurrentDomain?.DomainId ?? PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.SystemDomainId;

			var actor = context.GetValueOrEmpty("http://schemas.xmlsoap.org/ws/2009/09/identity/claims/actor", "Actor");
			var levelOfAssurance = context.GetValueOrEmpty("http://schemas.zaltaria.net/2013/03/identity/claims/levelofassurance", "LOA");
			var personId = context.GetValueOrEmpty("http://schemas.zaltaria.net/2013/03/identity/claims/personid", "PersonId");
			var userId = context.GetValueOrEmpty("http://schemas.zaltaria.net/2013/03/identity/claims/tssuserid", "UserId");

			// The key is "==", the type name, a comma, and Base64 of seven pipe-joined fields.
			// Domain D1, client app, no claims and no scope give "D1|||||app|" before encoding.
			return $"=={accessTokenType},{ToBase64String($"{domainId}|{actor}|{levelOfAssurance}|{personId}|{userId}|{_clientId}|{_scope}")}";
		}

		protected static string ToBase64String(string value)
			=> Base64Utility.ToBase64String(value);

		/// <summary>
		/// Each call builds a cache object named by the domain id.
		/// </summary>
		private class DefaultCacheProvider : IProvider<IGlobalCache<string>, IConfigurationDomain>
		{
			public IGlobalCache<string> Get(IConfigurationDomain domain)
			{
				if (domain == null)
				{
					throw new ArgumentNullException(nameof(domain));
				}

				return new AbsoluteLocalCache<string>(domain.DomainId);
			}
		}
	}
}

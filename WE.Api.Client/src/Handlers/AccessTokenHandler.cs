/*
 * Puts an access token in the Authorization header of outgoing requests, using the Bearer scheme
 * unless another scheme is given. Every constructor ends in one of the last two, which wrap a
 * scheme and a token function in an AuthorizationHeaderProvider. The base handler queries that
 * provider for each request it decorates. Provider interfaces are turned into delegates bound to
 * their Get method.
 */
using System;
using System.Net.Http;
using WE.Api.Client.Providers;
using WE.Api.Client.Providers.AccessToken;

namespace WE.Api.Client.Handlers
{
	public class AccessTokenHandler : AuthorizationHeaderHandler
	{
		public const string DefaultAuthorizationScheme = "Bearer";

		public AccessTokenHandler(Func<string> accessTokenProvider, bool overrideCurrent = true)
			: this(DefaultAuthorizationScheme, accessTokenProvider, overrideCurrent)
		{ }

		public AccessTokenHandler(IAccessTokenProvider accessTokenProvider, bool overrideCurrent = true)
			: this(DefaultAuthorizationScheme, accessTokenProvider, overrideCurrent)
		{ }

		public AccessTokenHandler(IAccessTokenProvider<HttpRequestMessage> accessTokenProvider, bool overrideCurrent = true)
			: this(DefaultAuthorizationScheme, accessTokenProvider, overrideCurrent)
		{ }

		public AccessTokenHandler(string scheme, IAccessTokenProvider accessTokenProvider, bool overrideCurrent = true)
			: this(scheme, new Func<string>(accessTokenProvider.Get), overrideCurrent)
		{ }

		public AccessTokenHandler(string scheme, IAccessTokenProvider<HttpRequestMessage> accessTokenProvider, bool overrideCurrent = true)
			: this(scheme, new Func<HttpRequestMessage, string>(accessTokenProvider.Get), overrideCurrent)
		{ }

		/// <summary>
		/// A token function that takes no request is adapted by ignoring the request, so every
		/// request receives whatever that function returns at the time it is called.
		/// </summary>
		public AccessTokenHandler(string scheme, Func<string> accessTokenProvider, bool overrideCurrent = true)
			: base(new AuthorizationHeaderProvider<HttpRequestMessage>(scheme, _ => accessTokenProvider()), overrideCurrent)
		{ }

		/// <summary>
		/// Use this overload when the token depends on the request, for example on its URI.
		/// </summary>
		public AccessTokenHandler(string scheme, Func<HttpRequestMessage, string> accessTokenProvider, bool overrideCurrent = true)
			: base(new AuthorizationHeaderProvider<HttpRequestMessage>(scheme, accessTokenProvider), overrideCurrent)
		{ }
	}
}

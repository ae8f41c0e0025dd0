/*
 * Sets each outgoing request's Authorization header from a provider that sees the request. The
 * overrideCurrent flag decides whether an existing header with a scheme is replaced or kept.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using PRIVITIA.Welfare.Common.Interfaces;
using PRIVITIA.Welfare.Common.Web;

namespace WE.Api.Client.Handlers
{
	public class AuthorizationHeaderHandler : DelegatingHandler
	{
		private readonly IProvider<IAuthorizationHeader, HttpRequestMessage> _authorizationHeaderProvider;
		private readonly bool _overrideCurrent;

		public AuthorizationHeaderHandler(IProvider<IAuthorizationHeader, HttpRequestMessage> authorizationHeaderProvider, bool overrideCurrent = true)
		{
			_authorizationHeaderProvider = authorizationHeaderProvider ?? throw new ArgumentNullException(nameof(authorizationHeaderProvider));
			_overrideCurrent = overrideCurrent;
		}

		/// <summary>
		/// A null header or an empty scheme from the provider yields null, which means no header.
		/// </summary>
		private AuthenticationHeaderValue GetAuthenticationHeaderValue(HttpRequestMessage message)
		{
			var authorizationHeader = _authorizationHeaderProvider.Get(message);
			if (string.IsNullOrEmpty(authorizationHeader?.Scheme))
			{
				return null;
			}

			return new AuthenticationHeaderValue(authorizationHeader.Scheme, authorizationHeader.Parameter);
		}

		protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			// With overrideCurrent true, the header is always reassigned. If the provider then
			// yields nothing, an existing Authorization header is cleared. With overrideCurrent
			// false, only requests lacking a scheme get one.
			if (_overrideCurrent || string.IsNullOrEmpty(request.Headers.Authorization?.Scheme))
			{
				request.Headers.Authorization = this.GetAuthenticationHeaderValue(request);
			}

			return base.SendAsync(request, cancellationToken);
		}
	}
}

/*
 * Forwards the access token carried as a claim in the current execution context. When no such
 * claim exists, Get delegates to the fallback provider, which by default yields an empty string.
 */
using System;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Interfaces;
using WE.Api.Common.Extensions;

namespace WE.Api.Client.Providers.AccessToken
{
	public class ForwardAccessTokenProvider : AccessTokenProviderDecorator
	{
		private readonly IProvider<IExecutionContext> _contextProvider;

		public ForwardAccessTokenProvider(IProvider<IExecutionContext> contextProvider)
			: this(contextProvider, new EmptyAccessTokenProvider())
		{ }

		public ForwardAccessTokenProvider(IProvider<IExecutionContext> contextProvider, IAccessTokenProvider fallbackProvider)
			: base(fallbackProvider)
		{
			_contextProvider = contextProvider ?? throw new ArgumentNullException(nameof(contextProvider));
		}

		public override string Get()
		{
			// The claim is matched by its URI or its short name AccessToken, and a found value is
			// returned as it is.
			if (!_contextProvider.Get().TryGetValue("http://schemas.zaltaria.net/2013/03/identity/claims/accesstoken", "AccessToken", out string result))
			{
				return base.Get();
			}

			return result;
		}
	}
}

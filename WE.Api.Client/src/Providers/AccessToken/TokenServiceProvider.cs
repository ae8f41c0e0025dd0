/*
 * Builds a token service for a configuration domain. Without a URI, it adapts a local TokenHandler
 * for that domain. With a URI, it returns a TokenService for that domain and address. A null
 * domain throws.
 */
using System;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Interfaces;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;

namespace WE.Api.Client.Providers.AccessToken
{
	public class TokenServiceProvider : IProvider<ITokenService, IConfigurationDomain>
	{
		private readonly Uri _uri;

		public TokenServiceProvider(Uri uri = null)
		{
			_uri = uri;
		}

		public ITokenService Get(IConfigurationDomain domain)
		{
			if (domain == null)
			{
				throw new ArgumentNullException(nameof(domain));
			}

			// A null URI selects the local handler.
			if (_uri == null)
			{
				return new TokenServiceAdapter(new TokenHandler(domain));
			}

			return new TokenService(domain, _uri.ToString());
		}
	}
}

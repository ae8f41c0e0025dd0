/*
 * Issues and checks access tokens. Both methods first point HandlerBase at the given meta service
 * URI. CreateAccessToken decodes the encoded properties and asks the token service named in the
 * meta domain's configuration for a token. VerifyAccessToken turns a verified token back into an
 * identity key, encoded properties and a roles string.
 */
using System;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Titan.Security
{
	public class IdpTokenHandler : HandlerBase
	{
		public bool CreateAccessToken(string metaServiceUri, string metaDomainId, string clientId, string scope, int lifetimeS, string propertiesEnc, out string token)
		{
			SetMetaServiceUri(metaServiceUri);
			var properties = DecodePropertiesEnc(propertiesEnc);
			var tokenServiceUri = ConfigurationManager.GetReader(metaDomainId).ReadUri("mak://token");
			var service = new Common.ServiceModel.TokenService(metaDomainId, tokenServiceUri.ToString());
			token = service.CreateAccessToken(clientId, TimeSpan.FromSeconds(lifetimeS), properties, scope);
			LogPropertiesToFile("CreateAccessToken", properties);
			// This always returns true; failures surface as exceptions from decoding,
			// configuration or the token service.
			return true;
		}

		/// <summary>Verifies the access token.</summary>
		/// <param name="metaserviceUri">url to meta service endpoint</param>
		/// <param name="metaDomainId">The meta domain id.</param>
		/// <param name="clientId">The client id.</param>
		/// <param name="scope">The scope.</param>
		/// <param name="accessToken">The access token.</param>
		/// <param name="identityKey">The identity key.</param>
		/// <param name="propertiesEnc">The properties enc.</param>
		public bool VerifyAccessToken(string metaserviceUri, string metaDomainId, string clientId, string scope, string accessToken, out string identityKey, out string propertiesEnc, out string roles)
		{
			SetMetaServiceUri(metaserviceUri);
			identityKey = string.Empty;
			propertiesEnc = string.Empty;
			roles = string.Empty;
			// A null result means verification failed; the out values then stay empty strings and
			// the method returns false.
			var token = new Common.ServiceModel.TokenService(metaDomainId, null).VerifyAccessToken(accessToken, scope, clientId);
			if (token != null)
			{
				identityKey = token.IdentityKey ?? string.Empty;
				propertiesEnc = EncodeProperties(token.Properties);
				// Roles are joined with '|', so "a" and "b" give "a|b", and no roles give an empty
				// string.
				roles = string.Join("|", token.Roles ?? Enumerable.Empty<string>());
			}

			return token != null;
		}
	}
}

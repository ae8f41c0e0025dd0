/*
 * ITokenService served in process by an ITokenHandler instead of the identity provider's token
 * service: the token's properties are the handler's payload, its identity key the payload's
 * Common.Welfare.IdentityKey and its roles the comma separated payload value Roles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class TokenServiceAdapter : ITokenService
    {
        private readonly ITokenHandler _tokenHandler;

        public TokenServiceAdapter(ITokenHandler tokenHandler)
        {
            // A null handler is rejected at construction rather than failing on the first call.
            _tokenHandler = tokenHandler ?? throw new ArgumentNullException(nameof(tokenHandler));
        }

        public CreateAccessTokenResponse CreateAccessToken(CreateAccessTokenRequest request)
        {
            return new CreateAccessTokenResponse
            {
                AccessToken = _tokenHandler.CreateAccessToken(request.ClientId, request.Lifetime, request.Properties ?? new Dictionary<string, string>(), request.Scope)
            };
        }

        public CreateRefreshTokenResponse CreateRefreshToken(CreateRefreshTokenRequest request)
        {
            return new CreateRefreshTokenResponse
            {
                RefreshToken = _tokenHandler.CreateRefreshToken(request.ClientId, request.Lifetime, request.Properties ?? new Dictionary<string, string>(), request.Scope)
            };
        }

        public VerifyAccessTokenResponse VerifyAccessToken(VerifyAccessTokenRequest request)
        {
            // The validated payload becomes a Token through ToToken. The same mapping serves
            // refresh tokens.
            return new VerifyAccessTokenResponse { Token = ToToken(_tokenHandler.ValidateAccessToken(request.AccessToken, request.Scope, request.ClientId)) };
        }

        public VerifyRefreshTokenResponse VerifyRefreshToken(VerifyRefreshTokenRequest request)
        {
            return new VerifyRefreshTokenResponse { Token = ToToken(_tokenHandler.ValidateRefreshToken(request.RefreshToken, request.Scope, request.ClientId)) };
        }

        private static Token ToToken(IReadOnlyDictionary<string, string> payload)
        {
            // The payload is copied, so the token's properties can be changed without touching the
            // handler's dictionary. IdentityKey and Roles stay in the properties as well.
            var properties = payload.ToDictionary(p => p.Key, p => p.Value);
            string identityKey;
            string roles;
            properties.TryGetValue("Common.Welfare.IdentityKey", out identityKey);
            properties.TryGetValue("Roles", out roles);
            // A missing identity key becomes an empty string. Roles are split on commas with empty
            // entries removed and without trimming: "a,,b" gives a and b, while "a, b" gives a and
            // " b".
            return new Token(properties, identityKey ?? string.Empty,
                (roles ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList());
        }
    }
}

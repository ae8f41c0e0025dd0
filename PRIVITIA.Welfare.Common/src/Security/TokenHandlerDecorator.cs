/*
 * Passes every ITokenHandler call unchanged to the wrapped handler; its members are virtual, so a
 * subclass can override one operation and delegate the rest through base. The create methods
 * default mak to null when the caller omits it.
 */
namespace PRIVITIA.Welfare.Common.Security
{
	using System;
	using System.Collections.Generic;

	public class TokenHandlerDecorator : ITokenHandler
	{
		private readonly ITokenHandler _tokenHandler;

		public TokenHandlerDecorator(ITokenHandler tokenHandler)
		{
            // A null handler is refused at construction with an ArgumentException whose message is
            // the parameter name, so the forwarding members need no null checks.
            this._tokenHandler = tokenHandler ?? throw new ArgumentException(nameof(tokenHandler));
		}

        public virtual string CreateAccessToken(string clientId, TimeSpan lifetime, IDictionary<string, string> payload, string scope, string mak = null) =>
            this._tokenHandler.CreateAccessToken(clientId, lifetime, payload, scope, mak);

        public virtual string CreateRefreshToken(string clientId, TimeSpan lifetime, IDictionary<string, string> payload, string scope, string mak = null) =>
            this._tokenHandler.CreateRefreshToken(clientId, lifetime, payload, scope, mak);

        public virtual IReadOnlyDictionary<string, string> ValidateAccessToken(string accessToken, string scope, string clientId = null) =>
            this._tokenHandler.ValidateAccessToken(accessToken, scope, clientId);

        public virtual IReadOnlyDictionary<string, string> ValidateRefreshToken(string refreshToken, string scope, string clientId = null) =>
            this._tokenHandler.ValidateRefreshToken(refreshToken, scope, clientId);

    }

}

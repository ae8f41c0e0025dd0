/*
 * Creates and validates access and refresh tokens. Creation takes a client id, lifetime, mutable
 * payload, scope and an optional mak. Validation returns the payload as a read-only dictionary.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    using System;
    using System.Collections.Generic;

    public interface ITokenHandler
    {
        string CreateAccessToken(string clientId, TimeSpan lifetime, IDictionary<string, string> payload, string scope, string mak = null);
        string CreateRefreshToken(string clientId, TimeSpan lifetime, IDictionary<string, string> payload, string scope, string mak = null);

        /// <summary>
        /// clientId is optional here and defaults to null, while scope must always be passed.
        /// </summary>
        IReadOnlyDictionary<string, string> ValidateAccessToken(string accessToken, string scope, string clientId = null);
        IReadOnlyDictionary<string, string> ValidateRefreshToken(string refreshToken, string scope, string clientId = null);
    }
}

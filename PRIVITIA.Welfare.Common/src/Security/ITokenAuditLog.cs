/*
 * Records each access-token or refresh-token creation with its success flag and payload. The token
 * argument defaults to null.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    using System.Collections.Generic;

    public interface ITokenAuditLog
    {
        void CreateAccessToken(bool success, IReadOnlyDictionary<string, string> payload, string token = null);

        void CreateRefreshToken(bool success, IReadOnlyDictionary<string, string> payload, string token = null);
    }
}

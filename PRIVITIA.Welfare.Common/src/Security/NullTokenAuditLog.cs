/*
 * An ITokenAuditLog that records nothing, for token handlers without an audit log.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    using System.Collections.Generic;

    public class NullTokenAuditLog : ITokenAuditLog
    {
        public static readonly NullTokenAuditLog Instance = new NullTokenAuditLog();

        public void CreateAccessToken(bool success, IReadOnlyDictionary<string, string> payload, string token = null)
        {
        }

        public void CreateRefreshToken(bool success, IReadOnlyDictionary<string, string> payload, string token = null)
        {
        }
    }
}

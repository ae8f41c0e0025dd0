/*
 * Widens claim lookup with role, URL and group sequences. One method is keyed by identity and one
 * by user id, and both return Claim sequences.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace PRIVITIA.Welfare.Common.Security.Claims
{
    public interface IClaimsRepository2
    {
        IEnumerable<Claim> GetClaims(string identity, IEnumerable<string> roles, IEnumerable<string> urls, IEnumerable<string> groups);

        IEnumerable<Claim> GetUserClaims(string userId, IEnumerable<string> roles, IEnumerable<string> urls, IEnumerable<string> groups);
    }
}

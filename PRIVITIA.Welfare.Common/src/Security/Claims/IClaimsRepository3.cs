/*
 * Narrows claim lookup to one named role. Each method takes a single role string in addition to
 * the role, URL and group sequences. One method is keyed by identity and the other by user id.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace PRIVITIA.Welfare.Common.Security.Claims
{
    public interface IClaimsRepository3
    {
        IEnumerable<Claim> GetClaimsForRole(string identity, string role, IEnumerable<string> roles, IEnumerable<string> urls, IEnumerable<string> groups);

        IEnumerable<Claim> GetUserClaimsForRole(string userId, string role,
                                                IEnumerable<string> roles,
                                                IEnumerable<string> urls,
                                                IEnumerable<string> groups);
    }
}

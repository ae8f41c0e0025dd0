/*
 * The user-id-keyed counterpart of IClaimsRepository, returning Claim objects for one user.
 */
namespace PRIVITIA.Welfare.Common.Security.Claims
{
    using System.Collections.Generic;	
    using System.Security.Claims;

    public interface IUserClaimsRepository
    {
        IEnumerable<Claim> GetUserClaims(string userId);
    }
}

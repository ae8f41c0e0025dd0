namespace PRIVITIA.Welfare.Common.Security.Claims
{
    using System.Collections.Generic;	
    using System.Security.Claims;

    /// <summary>
    /// Returns the claims for one identity string as System.Security.Claims.Claim objects.
    /// </summary>
    public interface IClaimsRepository
    {
        IEnumerable<Claim> GetClaims(string identity);
    }
}

using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace WE.Security.Claims
{
    /// <summary>
    /// Interface for a claims provider that takes a claims principal's data and converts it 
    /// into claims
    /// </summary>
    public interface IPrincipalClaimsProvider
    {
        /// <summary>
        /// Gets the list of well-known id claims for a principal.
        /// </summary>
        /// <param name="identity">The identity.</param>
        Task<List<Claim>> GetClaimsAsync(ClaimsPrincipal identity);
    }
}

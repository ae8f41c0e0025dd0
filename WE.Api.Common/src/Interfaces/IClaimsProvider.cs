/*
 * Contract for asynchronously supplying the claims that belong to a given execution context.
 */
using PRIVITIA.Welfare.Common;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace WE.Api.Common.Interfaces
{
    public interface IClaimsProvider
    {
        Task<IEnumerable<Claim>> GetAsync(IExecutionContext context);
    }
}

/*
 * Contract for asynchronously building a ClaimsPrincipal from an execution context.
 */
using PRIVITIA.Welfare.Common;
using System.Security.Claims;
using System.Threading.Tasks;

namespace WE.Api.Common.Interfaces
{
    public interface IClaimsPrincipalFactory
    {
        Task<ClaimsPrincipal> CreateAsync(IExecutionContext context);
    }
}

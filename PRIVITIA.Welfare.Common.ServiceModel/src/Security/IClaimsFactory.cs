using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Security.Claims;

using System.Collections.Generic;
using System.Security.Claims;

namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
    public interface IClaimsFactory
    {
        /// <summary>
        /// The claims that are required from a token.
        /// </summary>
        Claim[] TokenClaims { get; }
        /// <summary>
        /// The domain of this claims factory's configuration.
        /// </summary>
        IConfigurationDomain Domain { get; }
        /// <summary>
        /// Authentication type that all claims that this factory produces will be marked with.
        /// </summary>
        string AuthenticationType { get; }

        /// <summary>
        /// Creates a collection of claims from a given domain.
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        IEnumerable<Claim> CreateFromConfiguration(IConfigurationDomain domain);
        /// <summary>
        /// Creates a collection of claims from a given execution context.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        IEnumerable<Claim> CreateFromConfiguration(IExecutionContext context);
        /// <summary>
        /// Creates a collection of claims from a given domain id.
        /// </summary>
        /// <param name="domainId"></param>
        /// <returns></returns>
        IEnumerable<Claim> CreateFromConfiguration(string domainId);

        /// <summary>
        /// Creates a collection of claims from a professional hub repository.
        /// </summary>
        /// <param name="executionContext"></param>
        /// <param name="claimsRepository"></param>
        /// <param name="sysLog"></param>
        /// <returns></returns>
        IEnumerable<Claim> CreateFromProfessionalRepository(
            IExecutionContext executionContext,
            IClaimsRepository claimsRepository,
            ISysLogBase sysLog = null);

        /// <summary>
        /// Creates a collection of claims from a professional hub repository.
        /// </summary>
        /// <param name="executionContext"></param>
        /// <param name="claimsRepository"></param>
        /// <param name="roleFilter"></param>
        /// <param name="urlFilter"></param>
        /// <param name="groupFilter"></param>
        /// <param name="sysLog"></param>
        /// <returns></returns>
        IEnumerable<Claim> CreateFromProfessionalRepository(
            IExecutionContext executionContext,
            IClaimsRepository2 claimsRepository,
            IEnumerable<string> roleFilter,
            IEnumerable<string> urlFilter,
            IEnumerable<string> groupFilter,
            ISysLogBase sysLog = null);

        ExecutionContext CreateTemporaryExecutionContext(string uiCulture = null);
        List<Claim> Finalize(IEnumerable<Claim> claims);
    }
}

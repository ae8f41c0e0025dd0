/*
 * Builds the claims of a user from an identity provider token: name and upn (the token's UserId,
 * else its identity key), identity key (under the claim types of PRIVITIA.Welfare.Common.ServiceModel and PRIVITIA.Welfare.Common, as their readers look for it),
 * domain, person id and roles, plus, unless left out, the claims of the token's domain. All claims
 * carry the factory's issuer and appear once.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.Common.Security.Claims;
using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;

namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
    public class ClaimsFactory : IClaimsFactory
    {
        public const string IdentityKeyClaimType = "http://schemas.zaltaria.net/2013/03/identity/claims/identitykey";

        private readonly Token _token;
        private readonly string _issuer;

        /// <summary>
        /// _token must be assigned first, because Property reads it. Domain must be set before
        /// CreateFromConfiguration(Domain) is called.
        /// </summary>
        public ClaimsFactory(Token token, string issuer, bool includeConfigurationClaims = true)
        {
            _token = token;
            _issuer = issuer;
            Domain = new GenericConfigurationDomain(Property(SecurityDefinitions.Domain));
            // If the token has no IdpMethod property, the issuer becomes the authentication type
            // of the temporary execution context's identity.
            AuthenticationType = Property(SecurityDefinitions.IdpMethod) ?? issuer;
            var claims = CreateFromToken();
            // CreateFromToken is an iterator, so its claims are produced here, while Finalize
            // runs. Passing false for includeConfigurationClaims leaves out the DomainId and
            // ExternalDomainId claims.
            TokenClaims = Finalize(includeConfigurationClaims ? claims.Concat(CreateFromConfiguration(Domain)) : claims).ToArray();
        }

        public Claim[] TokenClaims { get; private set; }

        public IConfigurationDomain Domain { get; private set; }

        public string AuthenticationType { get; private set; }

        public IEnumerable<Claim> CreateFromConfiguration(IConfigurationDomain domain)
        {
            yield return new Claim(WEClaimTypes.DomainId, domain.DomainId);
            // ExternalDomainId is emitted only for a non-empty CloudDomainId.
            if (!string.IsNullOrEmpty(domain.CloudDomainId))
            {
                yield return new Claim(WEClaimTypes.ExternalDomainId, domain.CloudDomainId);
            }
        }

        public IEnumerable<Claim> CreateFromConfiguration(IExecutionContext context)
        {
            return CreateFromConfiguration(context.CurrentDomain);
        }

        public IEnumerable<Claim> CreateFromConfiguration(string domainId)
        {
            return CreateFromConfiguration(new GenericConfigurationDomain(domainId));
        }

        public IEnumerable<Claim> CreateFromProfessionalRepository(IExecutionContext executionContext, IClaimsRepository claimsRepository, ISysLogBase sysLog = null)
        {
            // The lookup uses the current principal's identity name, and ToList materializes the
            // claims so that the debug count and the caller enumerate the same list once.
            var claims = claimsRepository.GetClaims(executionContext.CurrentPrincipal.Identity.Name).ToList();
            sysLog?.ReportDebug(claims.Count + " claims from the professional repository");
            return claims;
        }

        public IEnumerable<Claim> CreateFromProfessionalRepository(IExecutionContext executionContext, IClaimsRepository2 claimsRepository,
            IEnumerable<string> roleFilter, IEnumerable<string> urlFilter, IEnumerable<string> groupFilter, ISysLogBase sysLog = null)
        {
            var claims = claimsRepository.GetClaims(executionContext.CurrentPrincipal.Identity.Name, roleFilter, urlFilter, groupFilter).ToList();
            sysLog?.ReportDebug(claims.Count + " claims from the professional repository");
            return claims;
        }

        public ExecutionContext CreateTemporaryExecutionContext(string uiCulture = null)
        {
            // The token's properties are copied into a new dictionary, so changes to the context's
            // properties do not reach the token. An unknown uiCulture name makes the CultureInfo
            // constructor throw.
            return new ExecutionContext(Domain, new ClaimsPrincipal(new ClaimsIdentity(TokenClaims, AuthenticationType)),
                CultureInfo.CurrentCulture, uiCulture == null ? CultureInfo.CurrentUICulture : new CultureInfo(uiCulture),
                string.Empty, new Dictionary<string, string>(_token.Properties));
        }

        public List<Claim> Finalize(IEnumerable<Claim> claims)
        {
            // Claims with null or empty values are dropped. A claim from any other issuer is
            // rebuilt with the same type, value and value type under _issuer. For example, a token
            // without PersonId yields a PersonId claim with value "", and this step removes it.
            return claims.Where(c => !string.IsNullOrEmpty(c.Value))
                .Select(c => c.Issuer == _issuer ? c : new Claim(c.Type, c.Value, c.ValueType, _issuer))
                .Distinct(new ClaimEqualityComparer())
                .ToList();
        }

        private IEnumerable<Claim> CreateFromToken()
        {
            // Name and Upn get the UserId property when present, and otherwise the identity key.
            string userId = Property(SecurityDefinitions.UserId) ?? _token.IdentityKey;
            yield return new Claim(ClaimTypes.Name, userId);
            yield return new Claim(ClaimTypes.Upn, userId);
            yield return new Claim(IdentityKeyClaimType, _token.IdentityKey);
            yield return new Claim(WEClaimTypes.IdentityKey, _token.IdentityKey);
            // The ?? string.Empty matters because the Claim constructor rejects a null value.
            // Finalize then discards the empty claim.
            yield return new Claim(WEClaimTypes.PersonId, Property(SecurityDefinitions.PersonId) ?? string.Empty);
            foreach (string role in _token.Roles)
            {
                yield return new Claim(ClaimTypes.Role, role);
            }
        }

        private string Property(string name)
        {
            string value;
            // A missing property gives null, which the callers replace with a fallback.
            return _token.Properties.TryGetValue(name, out value) ? value : null;
        }
    }
}

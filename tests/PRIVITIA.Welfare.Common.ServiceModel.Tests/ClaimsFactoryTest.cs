/*
 * Builds a ClaimsFactory from a Token that has Domain and UserId properties, an identity key and a
 * role listed twice. It then checks the domain, the claims, their issuer and the principal of the
 * temporary execution context.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.ServiceModel.Security;
using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;

namespace PRIVITIA.Welfare.Common.ServiceModel.Tests
{
    [TestClass]
    public class ClaimsFactoryTest
    {
        [TestMethod]
        public void TokenBecomesClaimsOfItsUserAndDomain()
        {
            var properties = new Dictionary<string, string> { { "Domain", "dev" }, { "UserId", "anna" } };
            // "Admin" is given twice so that the role-count assert shows duplicates collapse into
            // one claim.
            var token = new Token(properties, "key-1", new List<string> { "Admin", "Admin" });

            var factory = new ClaimsFactory(token, "LifecareControlCenter", false);

            Assert.AreEqual("dev", factory.Domain.DomainId);
            Assert.AreEqual("anna", factory.TokenClaims.First(c => c.Type == ClaimTypes.Upn).Value);
            Assert.AreEqual("key-1", factory.TokenClaims.First(c => c.Type == ClaimsFactory.IdentityKeyClaimType).Value);
            Assert.AreEqual(1, factory.TokenClaims.Count(c => c.Type == ClaimTypes.Role), "duplicate roles appear once");
            // The issuer passed to the constructor is stamped on every token claim.
            Assert.IsTrue(factory.TokenClaims.All(c => c.Issuer == "LifecareControlCenter"));
            var principal = (ClaimsPrincipal)factory.CreateTemporaryExecutionContext("sv-SE").CurrentPrincipal;
            Assert.IsTrue(principal.IsInRole("Admin"));
        }
    }
}

/*
 * Signs an administrator in against two back ends for the installer GUI. LoginTss finds the
 * security server through the name service, connects with the given credentials and activates a
 * role, and it reports failure only by throwing. LoginIpService authenticates against the identity
 * service and checks the role list that comes back. It then has the identity factory issue a token
 * and wraps the token's claims into an ExecutionContext for later calls. In both methods a
 * credential failure surfaces as LoginException and a missing role as ActivateRoleException, so
 * callers tell the two apart by exception type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Common.ServiceModel.Security;
using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Exceptions;
using ExecutionContext = PRIVITIA.Welfare.Common.ExecutionContext;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui
{
    public static class LoginHelper
    {
        public static void LoginTss(string nameServer, string domain, string adminUser, string adminPassword, string adminRole)
        {
            // Only the first address the name service returns for "tss" is used; an empty result
            // becomes a LoginException below.
            var tssLookup = new NameService(new List<TnsServerAddress> { new TnsServerAddress { Address = nameServer } }).Lookup("tss");
            var tssServer = tssLookup.FirstOrDefault();
            if (tssServer == null)
            {
                throw new LoginException("LoginTss error, Nameservice lookup to tss failed.");
            }
            // The service is disposed when the block ends, so no session is handed back; reaching
            // the end without an exception is the whole result.
            using (var tss = new SecurityService(tssServer.ServiceAddress.Host, tssServer.ServiceAddress.Port, domain))
            {
                try
                {
                    tss.Connect(adminUser, adminPassword);
                }
                catch (Exception)
                {
                    // The caught exception is replaced, so its detail does not reach the caller.
                    throw new LoginException("Failed to login to server.");
                }

                try
                {
                    tss.ActivateRole(adminRole);
                }
                catch (Exception)
                {
                    throw new ActivateRoleException($"Failed to activate role {adminRole}.");
                }
            }
        }

        public static ExecutionContext LoginIpService(string ipServiceUri, string metaDomainId, string tssDomainId, string adminUser, string adminPassword, string adminRole)
        {
            var userCredentials = new Dictionary<string, string>
            {
                { "Domain", metaDomainId},
                { "UserId", adminUser},
                { "Password", adminPassword},
            };
            var ipAuthMessage = new AuthenticationMessage
            {
                Method = "TSS",
                UserCredentials = userCredentials,
            };
            var ipService = new IdentityAuthorityService(new Uri(ipServiceUri));
            var authenticationReponse = ipService.Authenticate(ipAuthMessage);
            if (authenticationReponse.Status != AuthenticationResponseStatus.Success)
            {
                throw new LoginException("Failed to login to server.");
            }

            // Roles arrive as one comma-separated string and the entries are not trimmed, so
            // "Admin, Ops" gives " Ops"; the match against adminRole is exact and case-sensitive.
            var roles = authenticationReponse.UserProperties["Roles"].Split(new[] { ',' });
            if (!roles.Contains(adminRole))
            {
                throw new ActivateRoleException($"Failed to activate role {adminRole}.");
            }

            var identityFactoryUri = ConfigurationManager.GetReader(metaDomainId).ReadUri("mak://clyde/IdentityFactory").ToString();
            var userContext = new Dictionary<string, string>
            {
                { "UserId", authenticationReponse.UserProperties["Identity"] },
                { "Actor", "Actor_Professional" },
                { "IdpMethod", "TSS" },
            };
            // The token comes from a chain on the factory: a principal for the user's identity,
            // then an artifact for it, then that artifact resolved back to a token.
            Token token = new IdentityFactory(metaDomainId)
                .CreatePrincipal(identityFactoryUri, userContext)
                .CreateArtifact()
                .ResolveArtifact();
            var culture = Thread.CurrentThread.CurrentUICulture;
            var claimsFactory = new ClaimsFactory(token, "LifecareControlCenter", false);
            var claimsPrincipal = new ClaimsPrincipal(new ClaimsIdentity(claimsFactory.TokenClaims, claimsFactory.AuthenticationType));
            // UserId is taken from the token's UPN claim; First throws InvalidOperationException
            // if the token carries no such claim.
            var context = new Dictionary<string, string>
            {
                { "Domain", claimsFactory.Domain.DomainId },
                { "UserId", claimsFactory.TokenClaims.First(c => c.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/upn").Value },
                { "CiceronSecurityDomain", tssDomainId },
            };

            // Both cultures come from the current thread, so the context reflects whichever thread
            // runs this method.
            return new ExecutionContext(claimsFactory.Domain, claimsPrincipal, Thread.CurrentThread.CurrentCulture, culture, string.Empty, context);
        }
    }
}

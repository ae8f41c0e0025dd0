/*
 * TryLogin checks a domain's core server credentials and turns each failure into a localized
 * message instead of an exception. A login failure and a missing role each get their own resource
 * text; any other exception is written to the event log and reported as an unknown error. When a
 * domain is given, the error is prefixed with its display name.
 */
using System;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Exceptions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.OS;
using WE.Api.Client.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter
{
    /// <summary>
    /// Checks the core server credentials of a domain before an add-on installation: on an application server
    /// straight against the domain's TSS, elsewhere through the domain's identity service, as the start page does.
    /// </summary>
    public static class CoreServerLoginHelper
    {
        public static bool TryLogin(ServerRole serverRole, IResourceHandler resourceHandler, IEventLog eventLog, Domain domain,
            string login, string password, string role, out string error)
        {
            try
            {
                // The role can combine several flags; any role that includes Appserver logs in
                // directly through the domain's name server.
                if (serverRole.HasFlag(ServerRole.Appserver))
                {
                    LoginHelper.LoginTss(domain.NameServer, domain.TssDomain, login, password, role);
                }
                else
                {
                    // This path depends on the identity service address that was read from the
                    // domain's meta values.
                    LoginHelper.LoginIpService(domain.IpServiceUri, domain.MetaDomain, domain.TssDomain, login, password, role);
                }
                error = null;
                return true;
            }
            catch (LoginException)
            {
                error = resourceHandler.GetString("FailedToLoginUsingChoosenCredentials");
            }
            catch (ActivateRoleException)
            {
                error = resourceHandler.GetString("UserDoesntHaveRequiredRole");
            }
            catch (Exception e)
            {
                // Only unexpected errors reach the event log; a wrong password or a missing role
                // does not.
                eventLog.WriteError(e, "{0}", e.Message);
                error = resourceHandler.GetString("UnknownErrorWhenTryingToLogin");
            }
            // A null domain fails earlier with a NullReferenceException, which is reported as an
            // unknown error without a prefix.
            if (domain != null)
            {
                error = domain.DisplayName + ": " + error;
            }
            return false;
        }
    }
}

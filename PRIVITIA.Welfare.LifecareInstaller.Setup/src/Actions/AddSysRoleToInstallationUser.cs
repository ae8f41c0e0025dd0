/*
 * Gives the configured TssAdmin user the SysRole role in every installation domain. For each
 * domain it connects to the security service as that user, activates SysRole for the session and
 * adds the role to the user's containments. Connection and activation failures are rethrown as
 * ActionException carrying the domain and the service status description, and the first failing
 * domain stops the loop.
 */
using System;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    using SecurityService = PRIVITIA.Welfare.Common.TSS.SecurityService; // the TSS client, not Setup.SecurityService

    public class AddSysRoleToInstallationUser : BaseAction, IAction
    {
        public AddSysRoleToInstallationUser(IInstallContext installContext) : base(installContext) { }

        public string Description => "Add SysRole to installation user";

        protected override void Run()
        {
            foreach (var currDomain in InstallationParameters.DomainNames)
            {
                AddSysRoleToAdminUser(currDomain);                    
            }
        }

        private void AddSysRoleToAdminUser(string tssDomain)
        {
            // add sysrole to admin user
            var tssAdminUsername = InstallationParameters.GetValue("TssAdmin", "");
            // The password is looked up by parameter name and user name; a missing TssAdmin
            // parameter gives an empty user name.
            var tssAdminPassword = InstallContext.GetPassword("TssAdminPassword", tssAdminUsername);

            // TssServer defaults to localhost, and a new service connection is opened and disposed
            // for each domain.
            using (var sec = new SecurityService(InstallationParameters.GetValue("TssServer", "localhost"), SecurityService.DefaultPort, tssDomain))
            {
                try
                {
                    sec.Connect(tssAdminUsername, tssAdminPassword);
                }
                catch (Exception)
                {
                    throw new ActionException("Failed to connect to domain " + tssDomain + ": " + sec.Status.Description);
                }

                try
                {
                    // Runs before the objects are opened, so the containment change is made with
                    // SysRole active.
                    sec.ActivateRole("SysRole");
                }
                catch (Exception)
                {
                    throw new ActionException("Failed to activate role in domain " + tssDomain + ": " + sec.Status.Description);
                }

                using (var user = sec.OpenObject(tssAdminUsername, SecurityObjectType.User, OpenAttribute.Update))
                {
                    using (var sysrole = sec.OpenObject("SysRole", SecurityObjectType.Role, OpenAttribute.Retrieve))
                    {
                        user.AddContainment(sysrole);
                    }
                }
            }
        }
        
        public new bool ShouldBeAdded()
        {
            return true;
        }
    }
}

/*
 * Registers every host listed in the system-domain configuration as a TSS host and adds it to the
 * containments of LocalUser in each domain. Hosts reads the LifecareInstaller.Configuration.Hosts
 * entries and normalises their names. Run connects to each domain with the TSS admin credentials,
 * activates SysRole and then links each host. A failure for one host is logged and the loop goes
 * on; a connection or role failure ends the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using OpenAttribute = PRIVITIA.Welfare.Common.TSS.Entities.OpenAttribute;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    using SecurityService = PRIVITIA.Welfare.Common.TSS.SecurityService; // the TSS client, not Setup.SecurityService

    public class TssLocalUserAction : BaseAction, IAction
    {
        #region Constructors

        public TssLocalUserAction(IInstallContext installContext)
            : base(installContext)
        {
        }
        
        #endregion Constructors

        #region Properties

        public string Description
        {
            get { return "Adding Containment for Servers to LocalUser"; }
        }
        
        #endregion Properties

        #region Properties

        public bool ShouldBeAdded()
        {
            // Runs only on servers with the Setup role.
            return InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.Setup);
        }

        #endregion

        #region Private Methods

        protected override void Run()
        {
            // The host list is materialised once and reused for every domain; when it is empty, no
            // connection is made.
            var hosts = Hosts.ToArray();
            if (hosts.Length == 0)
            {
                Log.TraceMsg(LogEventType.Debug, "Not adding containments for workstations, no hosts registered");
                return;
            }
            Log.TraceMsg(LogEventType.Debug, "Adding containments for {0} to {1}", string.Join(",", hosts),
                string.Join(",", InstallationParameters.DomainNames));

            var tssAdmin = InstallationParameters.GetValue("TssAdmin", string.Empty);
            var tssAdminPassword = InstallContext.GetPassword("TssAdminPassword", tssAdmin);
            
            foreach (var domain in InstallationParameters.DomainNames)
            {
                // Port 2100 is fixed here, and the server name comes from TssServer with an empty
                // default.
                using (var securityService = new SecurityService(InstallationParameters.GetValue("TssServer", string.Empty), SecurityService.DefaultPort, domain))
                {
                    // Connect and ActivateRole are not caught here, so a failure in one domain
                    // ends the action before the remaining domains are handled.
                    securityService.Connect(tssAdmin, tssAdminPassword);
                    securityService.ActivateRole("SysRole");
                    
                    foreach (var host in hosts)
                    {
                        CreateHostAndAddContainmentToLocalUser(securityService, host);
                    }
                }
            }
        }

        private void CreateHostAndAddContainmentToLocalUser(ISecurityService securityService, string hostName)
        {
            try
            {
                // Errors are logged and not rethrown for each host, so one failing host does not
                // stop the others.
                var computerObject = OpenOrCreateObject(securityService, hostName);
                securityService.OpenObject("LocalUser", SecurityObjectType.User, OpenAttribute.UpdateDatabase)
                    .AddContainment(computerObject);
            }
            catch (Exception ex)
            {
                Log.TraceMsg(LogEventType.Error, ex, "Failed to add workstation to LocalUser.");
            }
        }

        private static ISecurityObject OpenOrCreateObject(ISecurityService securityService, string hostName)
        {
            try
            {
                // The host is opened TransactionReadOnly; any failure to open it leads to
                // CreateObject.
                return securityService.OpenObject(hostName, SecurityObjectType.Host,
                    OpenAttribute.TransactionReadOnly);
            }
            catch (Exception)
            {
                return securityService.CreateObject(hostName, SecurityObjectType.Host);
            }
        }

        #endregion

        #region Private Properties

        private IEnumerable<string> Hosts
        {
            get
            {
                // The list is empty when the system domain has no hosts key, and nodes without a
                // Name item are skipped.
                var hosts = new List<string>();

                var configuration = InstallContext.ConfigurationManager.GetReader(InstallContext.ConfigurationManager.SystemDomain.DomainId);

                if (configuration.ContainsKey("LifecareInstaller.Configuration.Hosts"))
                {
                    foreach (var node in configuration["LifecareInstaller.Configuration.Hosts"])
                    {
                        if (node.ContainsItem("Name"))
                        {
                            // The regex drops everything from the first dot, then the name is
                            // upper-cased, e.g. ws01.corp.local gives WS01; duplicate names are
                            // kept, so a host listed twice is linked twice.
                            var name = Regex.Replace(node["Name"].GetString(), @"\..*", ""); // Remove everything after the .
                            hosts.Add(name.ToUpperInvariant());
                        }
                    }
                }
                return hosts;
            }
        }

        #endregion
    }
}

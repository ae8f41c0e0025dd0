/*
 * Registers a workstation in every security domain whose security server runs on this machine.
 * Each configured domain except one excluded id supplies its server as host:port plus a security
 * domain name. If the server's host part matches this machine's short name, the code connects with
 * admin credentials, activates a system role, creates or opens the workstation object and adds it
 * to the LocalUser user. A failure in one domain is logged and makes the result false, but the
 * remaining domains are still processed.
 */
using System;
using System.Linq;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Data.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.Common.TSS.Entities;

namespace WE.Deploy.Actions
{
    public class TssAction
    {
        private readonly IEnvironmentConfigRepository _environmentConfigRepository;
        private readonly IConfigurationManager _configurationManager;
        private readonly ISysLogBase _log;

        public TssAction(IEnvironmentConfigRepository environmentConfigRepository,
            IConfigurationManager configurationManager, ISysLogBase log)
        {
            _environmentConfigRepository = environmentConfigRepository;
            _configurationManager = configurationManager;
            _log = log;
        }

        /// <summary>
        /// This Workstations on Host will be registered in TSS
        /// Only create the connection to the TSS domain where this Workstation CICERON SecurityServer is located
        /// 
        /// 1. TSSDomain:  SecurityServer= serv:99  SecurityDomain=domain
        /// 2. TSSDomain:  SecurityServer= serv:99  SecurityDomain=domain
        /// </summary>
        public bool AddWorkstation(string workstation)
        {
            // Starts true and turns false on any per-domain failure, so true means every matching
            // domain succeeded or none matched.
            bool addWorkstationSuccess = true;
            DatabaseSourceAndAdminCredentials credentials = _environmentConfigRepository.GetAdminCredentials(true);
            // Without both admin username and password the method returns false before any domain
            // is visited.
            if (string.IsNullOrEmpty(credentials.AdminUsername) || string.IsNullOrEmpty(credentials.AdminPassword))
            {
                _log.ReportError("Missing tss credentials");
                return false;
            }
            
            // Only the first dot-separated label of each name is compared, ignoring case, so a
            // server "X.a.b" matches a host "x.c".
            var fullName = new IPGlobalProperties().HostName;
            var hostname = fullName.Split('.')[0];
            foreach (var domain in _configurationManager.ListDomains().Where(d => d.DomainId != "Houston"))
            {
                IConfigurationReader2 reader = _configurationManager.GetReader(domain.DomainId, null);

                // Both settings must be present; otherwise the domain is skipped with a debug
                // message.
                if (reader.TryGetString("PCC.Ciceron.SecurityServer", out var security)
                    && reader.TryGetString("PCC.Ciceron.SecurityDomain", out var securityDomain))
                {
                    // For example "host:99" gives server "host" and port 99. A value without a
                    // numeric port throws here, outside the per-domain try, and so leaves the
                    // whole method.
                    var serverName = security.Split(':')[0];
                    int serverPort = int.Parse(security.Split(':')[1]);
                    if (!serverName.Split('.')[0].Equals(hostname, StringComparison.InvariantCultureIgnoreCase)) 
                    {
                        _log.ReportDebug("TSS domain " + securityDomain + " is not installed on this server " + fullName);
                    }
                    else
                    {
                        // The security service is disposed after each domain, whether the work
                        // inside succeeded or failed.
                        using (var tss = new SecurityService(serverName, serverPort, securityDomain))
                        {
                            try
                            {
                                tss.Connect(credentials.AdminUsername, credentials.AdminPassword);
                                tss.ActivateRole("SysRole");

                                // An existing workstation object is reused, and a new one is
                                // created only when opening it fails.
                                using (var newWorkstation = CreateOrOpenObject(tss, workstation,
                                        SecurityObjectType.Workstation, OpenAttribute.Update))
                                {
                                    // Get the user where to add the workstation.
                                    using (var localUser = tss.OpenObject("LocalUser",
                                            SecurityObjectType.User, OpenAttribute.Update))
                                    {
                                        // Add the workstation to the list of workstations
                                        localUser.AddContainment(newWorkstation);
                                        _log.ReportInformation("Added workstation " + workstation + " to TSS domain " + securityDomain);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                _log.ReportError("Failed to add workstation " + workstation + " to TSS domain " + securityDomain, e);
                                addWorkstationSuccess = false; 
                            }
                        }
                    }
                }
                else
                {
                    _log.ReportDebug("Skip adding workstation to domain " + domain.DomainId + ", missing PCC information");
                }
            }

            return addWorkstationSuccess;
        }

        /// <summary>
        /// Any exception from OpenObject, not just a missing object, leads to CreateObject, whose
        /// own errors reach the caller.
        /// </summary>
        internal static ISecurityObject CreateOrOpenObject(ISecurityService securityService, string id, SecurityObjectType type, OpenAttribute attribute)
        {
            try
            {
                return securityService.OpenObject(id, type, attribute);
            }
            catch (Exception)
            {
                return securityService.CreateObject(id, type);
            }
        }
    }
}

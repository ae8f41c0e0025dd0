/*
 * Reads and updates which installation hosts are registered as local machines under the
 * "LocalUser" role of a security service. Each public method opens its own connection from the
 * name server and domain id, logs in with the stored login and password, activates the stored
 * role, and disposes the connection when it finishes. GetWorkstations reports each host's short
 * name and whether that host is already contained, and AddWorkstations adds the ones that are
 * missing.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using PRIVITIA.Welfare.Common.TSS.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public class WorkstationGateway : IWorkstationGateway
    {
        /// <summary>
        /// Set once in the constructor and reused by every call, so one instance always acts with
        /// the same credentials and role.
        /// </summary>
        private readonly IInstallationParameters _installationParameters;
        private readonly string _nameServer;
        private readonly string _login;
        private readonly string _tssPassword;
        private readonly string _tssDomainId;
        private readonly string _tssRole;

        public WorkstationGateway(IInstallationParameters installationParameters, string nameServer, string login, string tssPassword, string tssDomainId, string tssRole)
        {
            _installationParameters = installationParameters;
            _nameServer = nameServer;
            _login = login;
            _tssPassword = tssPassword;
            _tssDomainId = tssDomainId;
            _tssRole = tssRole;
        }

        public IEnumerable<TssWorkstation> GetWorkstations()
        {
            var workstations = new List<TssWorkstation>();

            using (var securityService = SecurityServiceHelper.GetSecurityService(_nameServer, _tssDomainId))
            {
                securityService.Connect(_login, _tssPassword);
                securityService.ActivateRole(_tssRole);

                foreach (var hostName in _installationParameters.HostNames)
                {
                    // Prefers the host's "ThisServer" value and falls back to "Name" only when
                    // that is null.
                    var hostAddress = _installationParameters.GetHostValue(hostName, "ThisServer") ?? _installationParameters.GetHostValue(hostName, "Name");
                    var serverName = GetHostFromAddress(hostAddress);
                    // Asks whether the "LocalUser" role contains a local machine with this name,
                    // and the answer becomes Added.
                    bool isAdded = SecurityServiceHelper.HasContainment(securityService, "LocalUser", SecurityObjectType.Role, serverName, SecurityObjectType.LocalMachine, EnumAttribute.Contained);

                    // Hosts whose addresses share the same first label produce entries with the
                    // same name.
                    workstations.Add(new TssWorkstation{Name = serverName, Added = isAdded});
                }

            }

            return workstations;
        }

        public bool AddWorkstations(IEnumerable<TssWorkstation> workstations)
        {
            var success = true;
            using (var securityService = SecurityServiceHelper.GetSecurityService(_nameServer, _tssDomainId))
            {
                securityService.Connect(_login, _tssPassword);
                securityService.ActivateRole(_tssRole);

                // The Added flag of each input is not read; every workstation is checked against
                // the role again.
                foreach (var workstation in workstations)
                {
                    // The role object is reopened for writing on every iteration and disposed at
                    // the end of it.
                    using (var localUserObject = securityService.OpenObject("LocalUser", SecurityObjectType.Role, OpenAttribute.Write))
                    {
                        if (SecurityServiceHelper.HasContainment(localUserObject, workstation.Name, SecurityObjectType.LocalMachine, EnumAttribute.Contained))
                        {
                            // Machines that are already contained are skipped and don't affect the
                            // result.
                            continue;
                        }

                        // Creates the local machine object when it doesn't exist yet, and
                        // otherwise opens it for writing.
                        using (var localMachineObject = SecurityServiceHelper.CreateOrOpenObject(securityService, workstation.Name, SecurityObjectType.LocalMachine, OpenAttribute.Write))
                        {
                            if (!localUserObject.AddContainment(localMachineObject))
                            {
                                // A failed add makes the result false, but the loop carries on
                                // with the remaining workstations; an empty input returns true.
                                success = false;
                            }
                        }                    
                    }
                }
            }

            return success;
        }

        private static string GetHostFromAddress(string address)
        {
            // Keeps the part before the first dot and upper-cases it, so "srv01.corp.local" gives
            // "SRV01" and "db2" gives "DB2".
            var name = address.Contains(".") ? address.Split('.')[0] : address;
            return name.ToUpper();
        }
    }
}

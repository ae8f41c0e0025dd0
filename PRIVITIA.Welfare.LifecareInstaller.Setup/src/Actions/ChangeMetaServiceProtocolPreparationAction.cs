/*
 * Prepares an existing installation for switching the Meta Service URL scheme. The constructor
 * works out the desired scheme from the core server's services certificate thumbprint. On a web
 * application server it reads the current scheme from the IIS site binding; elsewhere the current
 * scheme is set equal to the desired one. ShouldBeAdded compares the two. Run first stops every
 * Windows service whose local.config MetaServiceUri uses another scheme, throwing if any could not
 * be stopped. It then re-registers the port 23610 urlacl reservations for the Agent and
 * ForwardProxy paths under the desired scheme. On a cloud server both scheme fields are left
 * unset.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Xml;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using Microsoft.Web.Administration;
using WE.Deploy;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class ChangeMetaServiceProtocolPreparationAction : BaseAction, IAction
    {
        /// <summary>
        /// Scheme the site uses now, lower-cased from the IIS binding. Off web application servers
        /// it equals _desiredProtocol, which makes ReplaceUrlAclReservations do nothing there.
        /// </summary>
        private readonly string _currentProtocol;
        /// <summary>
        /// Scheme that GetWebProtocol derives from the core server's
        /// CertificateThumbprintForServices with no load balancer. Both StopServiceIfNeeded and
        /// ReplaceUrlAclReservations compare against it.
        /// </summary>
        private readonly string _desiredProtocol;

        public string Description => "Preparing for changing Meta Service protocol";

        /// <summary>
        /// Resolves under Environment.SystemDirectory, for example
        /// C:\Windows\system32\inetsrv\config\ApplicationHost.config. ServerManager opens it
        /// directly.
        /// </summary>
        private static string IisConfigurationPath => Path.Combine(Environment.SystemDirectory, "inetsrv", "config", "ApplicationHost.config");

        public ChangeMetaServiceProtocolPreparationAction(IInstallContext installContext)
            : base(installContext)
        {
            if (!InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.CloudServer))
            {
                // The thumbprint is read for the host chosen by GetCoreServerHost, with an empty
                // string as the default.
                var coreServerCertificateThumbprint = InstallationParameters.GetHostValue(GetCoreServerHost(), "CertificateThumbprintForServices", "");
                _desiredProtocol = InstallationParametersUtil.GetWebProtocol(LoadBalancerType.None, coreServerCertificateThumbprint);
                // Only a web application server hosts the TE.Welfare site, so only there is the
                // current scheme read from IIS.
                _currentProtocol = InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.WebApplication)
                    ? GetMetaServiceProtocol()
                    : _desiredProtocol;
            }
        }

        public bool ShouldBeAdded()
        {
            // On servers without the WebApplication role the action runs on every upgrade, because
            // their services may still point at the old scheme. On web application servers it runs
            // only when the IIS scheme differs from the desired one.
            return InstallContext.ExistingInstallationInfo.Installed && (!InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.WebApplication) || !_currentProtocol.Equals(_desiredProtocol));
        }

        protected override void Run()
        {
            StopServicesIfNeeded();
            ReplaceUrlAclReservations();
        }

        /// <summary>
        /// Chooses the host whose certificate decides the scheme. A server without the
        /// WebApplication role takes the first host in the parameters that has it, or null if none
        /// does. A web application server uses itself.
        /// </summary>
        private string GetCoreServerHost()
        {
            if (!InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.WebApplication))
            {
                return InstallationParameters.HostNames.FirstOrDefault(hostName => InstallationParametersUtil.HasRoles(InstallationParameters, hostName, ServerRole.WebApplication));
            }

            return InstallationParametersUtil.GetThisServer(InstallationParameters);
        }

        private string GetMetaServiceProtocol()
        {
            // Returns an empty string for a fresh install or a server without the WebApplication
            // role, so only installed web servers read IIS.
            if ((!InstallContext.ExistingInstallationInfo.Installed) || (!InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.WebApplication)))
            {
                return string.Empty;
            }

            var serverManager = new ServerManager(IisConfigurationPath);
            var serverSite = serverManager.Sites["TE.Welfare"];
            // Takes the first binding whose protocol starts with "http", ignoring case, so it
            // matches both http and https. A missing site gives a null binding through the
            // null-conditional operator, and both cases end in the exception below.
            var binding = serverSite?.Bindings.FirstOrDefault(b => b.Protocol.StartsWith("http", StringComparison.InvariantCultureIgnoreCase));
            if (binding is null)
            {
                throw new ActionException("Couldn't find IIS site with name \"TE.Welfare\"");
            }

            // Lower-cased so it can be compared with the desired scheme, for example "HTTPS"
            // becomes "https".
            return binding.Protocol.ToLower();
        }

        private void StopServicesIfNeeded()
        {
            // The result is collected over all services, so every service is tried before a single
            // exception reports that one or more failed.
            var closed = true;
            // Searches recursively. Each service directory holding an installation.config counts
            // as one service.
            var installationConfigs = Os.Directory.GetFiles(InstallationDirectories.WindowsServicesDirectory, "installation.config", SearchOption.AllDirectories);
            foreach (var installationConfig in installationConfigs)
            {
                if (!StopServiceIfNeeded(installationConfig))
                {
                    closed = false;
                }
            }

            if (!closed)
            {
                throw new ActionException("Could not close services when preparing for changing Meta Service protocol!");
            }
        }

        private bool StopServiceIfNeeded(string installationConfigPath)
        {
            // GetDirectoryName returns null for a root path, so the result falls back to an empty
            // string.
            var serviceDirectory = Path.GetDirectoryName(installationConfigPath) ?? string.Empty;
            var serviceDirectoryName = Path.GetFileName(serviceDirectory);

            try
            {
                var localConfigPath = Path.Combine(serviceDirectory, "local.config");
                var localConfigUri = new Uri(localConfigPath);

                if (!localConfigUri.Exists() || _desiredProtocol.Equals(GetMetaServiceUriFromLocalConfig(localConfigUri)))
                {
                    return true;
                }

                var installationConfigUri = new Uri(installationConfigPath);
                // The DisplayName from installation.config is the name passed to the service
                // manager.
                var serviceName = GetKeyFromInstallationConfig(installationConfigUri, "DisplayName");
                var executableName = GetKeyFromInstallationConfig(installationConfigUri, "Executable");

                using var manager = new ServiceManager(ScmAccessRights.AllAccess);

                var state = manager.GetState(serviceName);
                // A service that is already stopped or stopping counts as success, and no stop is
                // issued.
                if (state == ServiceState.Stopped || state == ServiceState.StopPending)
                {
                    return true;
                }

                // If the normal stop throws, the executable's processes are killed and the stop is
                // retried. A second failure reaches the outer catch.
                try
                {
                    Log.TraceMsg(LogEventType.Information, $"Stopping service {serviceName}");
                    manager.Stop(serviceName);
                }
                catch (Exception ex)
                {
                    Log.TraceMsg(LogEventType.Information, ex, $"Force stopping executable {executableName}");
                    ForceClose(executableName);
                    Log.TraceMsg(LogEventType.Information, $"Stopping service {serviceName}");
                    manager.Stop(serviceName);
                }

                return true;
            }
            catch (Exception e)
            {
                // Any failure ends here: unreadable XML, a missing MetaServiceUri, or the retry
                // after a forced close. The service is reported as not stopped.
                Log.TraceMsg(LogEventType.Warning, e, $"Failed to close service {serviceDirectoryName}!");
                return false;
            }
        }

        private static void ForceClose(string executableName)
        {
            // Process names have no extension, so for example "Host.exe" becomes "Host".
            var executableNameWithoutExtension = Path.GetFileNameWithoutExtension(executableName);

            foreach (var process in Process.GetProcessesByName(executableNameWithoutExtension))
            {
                process.Kill();
            }
        }

        private static string GetKeyFromInstallationConfig(Uri installationConfigUri, string key)
        {
            var installationConfigXml = new XmlDocument();
            using (var stream = installationConfigUri.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                installationConfigXml.Load(stream);
            }

            // Returns the inner text of /IisApp/<key>, or null when that element is absent.
            return installationConfigXml.SelectSingleNode("/IisApp/" + key)?.InnerText;
        }

        private static string GetMetaServiceUriFromLocalConfig(Uri localConfigUri)
        {
            var localConfigXml = new XmlDocument();
            using (var stream = localConfigUri.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                localConfigXml.Load(stream);
            }

            var installationConfigNode = localConfigXml.SelectSingleNode("/appSettings/add[@key='MetaServiceUri']");

            // A missing MetaServiceUri entry becomes new Uri(""), which throws.
            // StopServiceIfNeeded then counts that service as failed.
            var metaServiceUri = new Uri(installationConfigNode?.Attributes?["value"]?.Value ?? string.Empty);

            return metaServiceUri.Scheme.ToLower();
        }

        private void ReplaceUrlAclReservations()
        {
            // Nothing changes when the schemes match, which always holds off web application
            // servers.
            if (!_currentProtocol.Equals(_desiredProtocol))
            {
                // 23610 is the port that ChangeWebProtocolInTssAction uses for the Metaservice and
                // ForwardProxy addresses.
                const int port = 23610;
                var netshAction = new NetshAction(new SysLogWrapper(Log));
                var netshPaths = netshAction.GetPaths(port);
                // New reservations are collected during the delete pass and added afterwards, so
                // every old reservation is removed before any replacement is added.
                var pathsToAdd = new System.Collections.Generic.List<NetshPath>();
                foreach (var netshPath in netshPaths)
                {
                    if (netshPath.Path.Contains("/Agent") || netshPath.Path.Contains("/ForwardProxy"))
                    {
                        // A failed delete is only logged, and a replacement is still queued for
                        // that path.
                        if (netshAction.DeletePath(netshPath.Path))
                        {
                            Log.TraceMsg(LogEventType.Debug, $"The urlacl reservation {netshPath.Path} was deleted");
                        }
                        else
                        {
                            Log.TraceMsg(LogEventType.Warning, $"Failed to delete urlacl reservation {netshPath.Path}");
                        }

                        // The path is rewritten to the desired scheme and keeps the user of the
                        // old reservation.
                        var path = netshAction.GetPathWithScheme(netshPath.Path, _desiredProtocol);
                        pathsToAdd.Add(new NetshPath { Path = path, User = netshPath.User });
                    }
                }

                foreach (var pathToAdd in pathsToAdd)
                {
                    if (netshAction.AddPath(pathToAdd.Path, pathToAdd.User))
                    {
                        Log.TraceMsg(LogEventType.Debug, $"The urlacl reservation {pathToAdd.Path} was added to user {pathToAdd.User}");
                    }
                    else
                    {
                        Log.TraceMsg(LogEventType.Warning, $"Failed to add urlacl reservation {pathToAdd.Path} user={pathToAdd.User}");
                    }
                }
            }
        }
    }
}

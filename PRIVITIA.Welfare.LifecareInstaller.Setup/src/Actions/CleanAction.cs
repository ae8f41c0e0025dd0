/*
 * Tidies the server, and is always added. A fresh install only deletes FileCache.db from the temp
 * directory. An existing non-cloud installation deletes Meta Service endpoints that match no
 * artifact still in scope. An existing installation on a web or portal server also uninstalls
 * movable IIS applications whose roles exclude this server.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using WE.Deploy.DAL;
using WE.Deploy.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class CleanAction : BaseAction, IAction
    {
        public string Description => "Cleaning server";

        public CleanAction(IInstallContext installContext)
            : base(installContext)
        {
        }

        public bool ShouldBeAdded()
        {
            return true;
        }

        protected override void Run()
        {
            if (!InstallContext.ExistingInstallationInfo.Installed)
            {
                RemoveFileCache();
            }
            else if (!InstallationParametersUtil.HasRoles(InstallContext.InstallationParameters, ServerRole.CloudServer))
            {
                RemoveEndpoints();
            }

            if (InstallContext.ExistingInstallationInfo.Installed)
            {
                if (InstallationParametersUtil.HasRoles(InstallContext.InstallationParameters, ServerRole.WebServer)
                    || InstallationParametersUtil.HasRoles(InstallContext.InstallationParameters, ServerRole.PortalServer))
                {
                    CleanMovableIisApplications();
                }
            }
        }

        private void CleanMovableIisApplications()
        {
            var environmentConfigRepository = InstallContext.CreateEnvironmentConfigRepository(SubSystem.IisServer, null);
            var artifacts = InstallContext.ManifestReader.GetArtifacts();
            // Only movable, on-premises IIS application artifacts are considered.
            var movableApps = artifacts.Where(a => a.Movable && a.InstallOnPremises && a.Type == ArtifactType.IisApplication);
            foreach (var artifact in movableApps)
            {
                var roles = artifact.Roles.Select(r => r.ToString()).ToList();
                // Role overrides from the environment config, when there are any, replace the
                // roles in the manifest.
                var environmentConfig = environmentConfigRepository.GetOverrideRoles(artifact.Name).ToList();
                if (environmentConfig.Any())
                {
                    roles = environmentConfig;
                }

                var serverRole = InstallationParametersUtil.GetServerRole(InstallContext.InstallationParameters);

                // An application is removed only if it is installed and none of its roles is a
                // deployment role of this server.
                if (environmentConfigRepository.IsInstalled(artifact.Name) && !roles.Any(role => ServerRoleUtils.HasDeploymentRole(serverRole, role)))
                {
                    InstallContext.Log.TraceMsg(LogEventType.Debug, $"Uninstalling movable package {artifact.Name}, should only be installed on {string.Join(",", roles)}");
                    var fullPath = Path.Combine(InstallContext.InstallationDirectories.IisApplicationsDirectory, artifact.Id);
                    InstallContext.GetIisManager(SubSystem.IisServer).Remove(fullPath);
                }
            }
        }

        private void RemoveEndpoints()
        {
            var endpointRepository = new MetaEndpointRepository();
            var artifacts = InstallContext.ManifestReader.GetArtifacts();

            var leftoverArtifacts = new List<string>();
            foreach (var artifact in artifacts)
            {
                // An artifact with no countries counts as valid in every country.
                var implementedInCurrentCountry = artifact.Countries.Length == 0 || artifact.Countries.Any(country => InstallContext.IsCountry(country.ToString()));
                // An artifact with no business units gives Any() false, so its endpoint is not
                // kept.
                var implementedInCurrentBusinessUnits = artifact.BusinessUnits.Select(businessUnit => businessUnit.ConvertToSubSystem()).Any(subSystem => InstallationParametersUtil.IsEnabled(InstallationParameters, subSystem));
                if (implementedInCurrentCountry && implementedInCurrentBusinessUnits && artifact.InstallOnPremises)
                {
                    leftoverArtifacts.Add(artifact.Name);
                }
            }

            foreach (var endpoint in endpointRepository.ReadEndpointsByType(null).Select(e => e.Name))
            {
                // The name match is exact and case-sensitive. Any endpoint not on the kept list is
                // deleted.
                if (!leftoverArtifacts.Contains(endpoint))
                {
                    InstallContext.Log.TraceMsg(LogEventType.Information, $"Delete endpoint {endpoint} from meta service.");
                    endpointRepository.DeleteEndpoint(endpoint);
                }
            }
        }

        private void RemoveFileCache()
        {
            var filePath = Path.Combine(InstallationDirectories.TempDirectory, "FileCache.db");

            RemoveFile(filePath);
        }

        private void RemoveFile(string filePath)
        {
            if (InstallContext.Os.File.Exists(filePath))
            {
                InstallContext.Os.File.Delete(filePath);
            }
        }
    }
}

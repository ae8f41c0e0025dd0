/*
 * Uninstalls a packaged IIS application. It reads the app configuration from the package and drops
 * its runtime-context visibility. It then removes the IIS app and deletes its folder, clears role
 * overrides, the installation record and the metaservice endpoint, and finally resets
 * configuration on a fixed list of endpoints. A failure while removing the IIS app ends the flow
 * early and comes back in the RemoveResult. A failure in the meta cleanup is written into the same
 * result, and the endpoint reset still runs afterwards. Folder deletion recurses through the tree
 * and gives a locked folder one callback and one retry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Gateways;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.OS;

namespace WE.Deploy.Actions
{
    public class RemoveAction : PackageActionBase, IRemoveAction
    {
        /// <summary>
        /// Endpoints whose configuration is reset after an IIS application is removed, but only
        /// when the app had registered visibility in runtime context.
        /// </summary>
        private static readonly string[] IisApplicationResetEndpoints = {
            "WE.Flow3",
            "WE.Flow.Html",
            "WE.Spaces.Web",
        };

        private readonly IIisManager _iisManager;
        private readonly IEndpointRepository _endpointRepository;
        private readonly IInstallationRepository _installationRepository;
        /// <summary>
        /// Optional callback invoked with a folder path when deletion hits an IOException; it is
        /// also handed to UnzipAction, and DeleteFolder calls it before its single retry.
        /// </summary>
        public OnFileLockedDelegate OnFileLocked { get; }

        /// <summary>
        /// Builds the default IIS manager, metaservice endpoint repository, installation repository
        /// and operational gateway from the deploy context, all sharing its log or configuration.
        /// </summary>
        public RemoveAction(DeployContext deployContext, OnFileLockedDelegate onFileLocked = null)
            : this(deployContext, new IisManager(deployContext.Log),
                new MetaEndpointRepository(deployContext.ConfigurationManager), new InstallationRepository(deployContext.ConfigurationManager),
                new OperationalWsGateway(deployContext.EnvironmentConfigRepository, deployContext.Log), onFileLocked)
        {
        }

        public RemoveAction(
            DeployContext deployContext,
            IIisManager iisManager,
            IEndpointRepository endpointRepository,
            IInstallationRepository installationRepository,
            IOperationalWsGateway operationalWsGateway,
            OnFileLockedDelegate onFileLocked = null)
            : base(deployContext, operationalWsGateway, iisManager)
        {
            _iisManager = iisManager;
            OnFileLocked = onFileLocked;
            _endpointRepository = endpointRepository;
            _installationRepository = installationRepository;
        }

        /// <summary>
        /// The UnzipAction is disposed as soon as the removal returns or throws.
        /// </summary>
        public RemoveResult Remove(string zipPath, string version = "")
        {
            using (var unzipAction = new UnzipAction(zipPath, Log, OnFileLocked))
                return Remove(unzipAction, version);
        }

        /// <summary>
        /// The app type is checked before anything changes, so any type other than IisApplication
        /// throws NotSupportedException with nothing touched.
        /// </summary>
        public RemoveResult Remove(IUnzipAction unzipAction, string version = "")
        {
            var appConfig = ReadIisAppConfig(unzipAction, version);
            RemoveResult removeResult;
            var endpointsToReset = new List<string>();
            if (appConfig.Type == IisAppType.IisApplication)
            {
                RemoveVisibleInRuntimeContext(appConfig, DeployContext.EnvironmentConfigRepository.MovableRoles);
                removeResult = RemoveIisApplicationInternal(appConfig);
                // A failed IIS removal returns at once, leaving role overrides, diagnosed flags,
                // the package record and the endpoint in place.
                if (!removeResult.Success)
                {
                    return removeResult;
                }

                endpointsToReset.AddRange(IisApplicationResetEndpoints);
            }
            else
            {
                throw new NotSupportedException();
            }

            // A movable app removes overrides for the environment's current roles, while a fixed
            // app uses the overload that takes only the zip name; diagnosed flags are cleared in
            // both cases.
            if (IisAppMovableRolesUtil.HasMovableRoles(appConfig.Roles))
            {
                if (appConfig.Movable)
                {
                    var overrideRoles = DeployContext.EnvironmentConfigRepository.Roles;
                    DeployContext.EnvironmentConfigRepository.RemoveOverrideRoles(appConfig.ZipName, overrideRoles);
                }
                else
                {
                    DeployContext.EnvironmentConfigRepository.RemoveOverrideRoles(appConfig.ZipName);
                }

                DeployContext.EnvironmentConfigRepository.RemoveInstalledDiagnosedFlags(appConfig.ZipName);
            }

            // Meta cleanup errors do not escape: they mark the result as failed with the exception
            // attached, and the configuration reset below still runs.
            try
            {
                RemovePackageInformation(appConfig.ZipName);
                RemoveEndpoint(appConfig);
            }
            catch (Exception exception)
            {
                var appKind = appConfig.Type == IisAppType.IisApplication ? "IIS application" : "flow module";
                removeResult.Success = false;
                removeResult.Message = $"Failed to remove {appKind} {appConfig.ZipName} from meta.";
                removeResult.Exception = exception;
            }

            // The reset is done only for apps that registered runtime-context visibility, and the
            // listed endpoints are reset one after another.
            if (appConfig.RegisterVisibleInRuntimeContext.Any())
            {
                foreach (var endpoint in endpointsToReset)
                {
                    ResetAllConfiguration(endpoint);
                }
            }

            return removeResult;
        }

        /// <summary>
        /// Performs the same IIS and meta removal as Remove, but from a ready-made config and
        /// without the visibility, role-override or endpoint-reset steps.
        /// </summary>
        public RemoveResult RemoveIisApplication(IisAppConfig appConfig)
        {
            var result = RemoveIisApplicationInternal(appConfig);
            if (!result.Success)
            {
                return result;
            }

            try
            {
                RemovePackageInformation(appConfig.ZipName);
                RemoveEndpoint(appConfig);
            }
            catch (Exception exception)
            {
                result.Success = false;
                result.Message = $"Failed to remove IIS application {appConfig.ZipName} from meta.";
                result.Exception = exception;
            }

            return result;
        }

        /// <summary>
        /// Only an exception marks failure here; the folder is deleted only when the IIS manager
        /// reports the app removed and the physical path still exists.
        /// </summary>
        private RemoveResult RemoveIisApplicationInternal(IisAppConfig appConfig)
        {
            var result = new RemoveResult();
            try
            {
                var iisAppRemoved = _iisManager.RemoveIisApp(appConfig);
                if (iisAppRemoved && DeployContext.Os.Directory.Exists(appConfig.PhysicalPath))
                {
                    DeleteFolder(appConfig.PhysicalPath);
                }
            }
            catch (Exception exception)
            {
                result.Success = false;
                result.Message = $"Failed to remove IIS application {appConfig.ZipName}.";
                result.Exception = exception;
            }

            return result;
        }

        /// <summary>
        /// Removes the installation record keyed by zip name and this machine's hostname, so
        /// records for other hosts are left alone.
        /// </summary>
        private void RemovePackageInformation(string name)
        {
            _installationRepository.RemovePackage(name, EnvironmentUtil.Hostname);
        }

        /// <summary>
        /// Best effort: skipped when the repository is unavailable or the app has no OperationalWs
        /// path, and errors are logged as warnings, so they never reach the catch in Remove.
        /// </summary>
        private void RemoveEndpoint(IisAppConfig appConfig)
        {
            if (!_endpointRepository.Available)
            {
                Log.ReportDebug("Skipping remove of endpoint, endpoint repository not available (metaservice uri not set?)");
                return;
            }

            try
            {
                if (!string.IsNullOrEmpty(appConfig.OperationalWs?.Path))
                {
                    _endpointRepository.Remove(appConfig);
                }
            }
            catch (Exception e)
            {
                Log.ReportWarning($"Failed to remove endpoint in the metaservice at {DeployContext.ConfigurationManager.MetaServiceUri} due to {e.Message}", e);
            }
        }

        /// <summary>
        /// Does nothing when no runtime-context visibility was registered; otherwise the movable
        /// roles are materialised to a list for the action.
        /// </summary>
        private void RemoveVisibleInRuntimeContext(IisAppConfig appConfig, IEnumerable<string> movableRoles)
        {
            if (!appConfig.RegisterVisibleInRuntimeContext.Any())
            {
                return;
            }

            var visibleInRuntimeContextAction = new VisibleInRuntimeContextAction(DeployContext.ConfigurationManager);
            visibleInRuntimeContextAction.RemoveVisibleInRuntimeContext(appConfig.RegisterVisibleInRuntimeContext, movableRoles.ToList());
        }

        /// <summary>
        /// Asks the named endpoint to reset its configuration and logs every message of the
        /// response at debug level.
        /// </summary>
        private void ResetAllConfiguration(string endpointName)
        {
            var diagnosticEndpointActions = new PRIVITIA.Welfare.Common.Web.Services.Actions.DiagnosticEndpointAction(endpointName, DeployContext.ConfigurationManager);
            var response = diagnosticEndpointActions.ResetConfiguration(true);
            foreach (var feature in response.Messages)
            {
                Log.ReportDebug(feature.Message);
            }
        }

        /// <summary>
        /// Deletes the tree bottom-up. Files are set to Normal first so read-only files can be
        /// removed, subfolders recurse, and the emptied folder goes last. On an IOException this
        /// level calls OnFileLocked once and retries with retry false, so a second failure is
        /// rethrown; without a callback it rethrows at once. Each recursive level gets its own
        /// single retry.
        /// </summary>
        private void DeleteFolder(string folderPath, bool retry = true)
        {
            try
            {
                var files = DeployContext.Os.Directory.GetFiles(folderPath);
                foreach (var file in files)
                {
                    DeployContext.Os.File.SetAttributes(file, FileAttributes.Normal);
                    DeployContext.Os.File.Delete(file);
                }

                var folders = DeployContext.Os.Directory.GetDirectories(folderPath);
                foreach (var folder in folders)
                {
                    DeleteFolder(folder);
                }

                DeployContext.Os.Directory.Delete(folderPath);
            }
            catch (IOException)
            {
                if (retry && OnFileLocked != null)
                {
                    OnFileLocked(folderPath);
                    DeleteFolder(folderPath, false);
                    return;
                }
                throw;
            }
        }
    }
}

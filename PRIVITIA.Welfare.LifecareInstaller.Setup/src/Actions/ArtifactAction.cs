/*
 * Installs one downloaded artifact. ShouldBeAdded checks that the artifact has been downloaded
 * and, for databases, also checks the ManageDatabase parameter. Run picks a subsystem from the
 * artifact's business units and sends websites to the IIS manager for that subsystem. Every other
 * type is deployed through a DeployAction built from the environment and IIS configuration
 * repositories, and batch artifacts also get an import-script engine chosen by TssDatabaseType.
 * Failures are logged with the artifact path and surface as ActionException.
 */
using System;
using System.Linq;
using WE.Deploy.Actions;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using WE.Deploy.Manifests;
using InstallArtifactType = WE.Deploy.Entities.ArtifactType;
using IIisManager = PRIVITIA.Welfare.LifecareInstaller.Common.Installer.IIisManager;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class ArtifactAction : BaseAction, IAction
    {
        private readonly IArtifact _artifact;
        /// <summary>
        /// This flag is used only for website artifacts, where it is passed to
        /// DeployWithoutDiagnose.
        /// </summary>
        private readonly bool _addStateProvider;

        public ArtifactAction(IInstallContext installContext, IArtifact artifact, bool addStateProvider = true)
            : base(installContext)
        {
            _artifact = artifact;
            _addStateProvider = addStateProvider;
        }

        public string Description => $"Installing {_artifact.Type} {_artifact.Id}";

        public bool ShouldBeAdded()
        {
            // Database artifacts also need ManageDatabase, which is read with "true" as its
            // default.
            if (_artifact.Type == InstallArtifactType.Database)
                return _artifact.IsDownloaded() && InstallationParameters.GetValue("ManageDatabase", "true").IsBool(true);
            return _artifact.IsDownloaded();
        }

        protected override void Run()
        {
            var artifactPath = _artifact.GetDownloadedPath();

            try
            {
                // Exactly one business unit maps to its own subsystem. Zero or several units fall
                // back to Common; for example, an artifact with two units deploys as Common.
                var subSystem = _artifact.BusinessUnits.Length == 1
                    ? _artifact.BusinessUnits.First().ConvertToSubSystem()
                    : SubSystem.Common;

                if (_artifact.Type == InstallArtifactType.WebSite)
                {
                    InstallContext.GetIisManager(subSystem).DeployWithoutDiagnose(artifactPath, _addStateProvider);
                }
                else
                {
                    // The environment repository is built for SubSystem.All, while the import
                    // engines below receive the subsystem chosen above.
                    var envConfigRepository = InstallContext.CreateEnvironmentConfigRepository(SubSystem.All);
                    var iisConfigRepository = new IisConfigRepositoryXml(envConfigRepository,
                        InstallContext.IisConfigurationDirectory);
                    var installationConfigParser =
                        new InstallationConfigParser(envConfigRepository, iisConfigRepository);
                    var deployContext = new DeployContext(InstallContext.ExecutionContext)
                    {
                        EnvironmentConfigRepository = envConfigRepository,
                        InstallationConfigParser = installationConfigParser,
                        Log = new SysLogWrapper(InstallContext.Log),
                    };

                    // The comparison ignores case, and a missing TssDatabaseType defaults to
                    // "codebase", which selects the Tss engine. Non-batch types leave the engine
                    // unset.
                    if (_artifact.Type == InstallArtifactType.Batch && InstallationParameters.GetValue("TssDatabaseType", "codebase").Equals("sqlserver", StringComparison.InvariantCultureIgnoreCase))
                    {
                        deployContext.ImpScriptImportEngine = new SqlImpScriptImportEngine(InstallContext.InstallLogDirectory, InstallContext.InstallId, subSystem);
                    } 
                    else if (_artifact.Type == InstallArtifactType.Batch)
                    {
                        deployContext.ImpScriptImportEngine = new TssImpScriptImportEngine(InstallContext.ServerDirectory, InstallContext.InstallLogDirectory, InstallContext.InstallId, subSystem);
                    }

                    var deployAction = new DeployAction(deployContext, null);

                    // The deploy result is passed to ValidateResult together with the artifact
                    // path.
                    deployAction.Deploy(artifactPath, "", true, "").ValidateResult(artifactPath);
                }
            }
            catch (ActionException e)
            {
                // An ActionException is logged and rethrown unchanged, so it is not wrapped a
                // second time.
                Log.TraceMsg(Common.Log.LogEventType.Error, e, "Failed to install {0}", artifactPath);
                throw;
            }
            catch (Exception e)
            {
                Log.TraceMsg(Common.Log.LogEventType.Error, e, "Failed to install {0}", artifactPath);
                // Every other exception is wrapped, so callers only ever see ActionException from
                // this method.
                throw new ActionException("Failed to install artifact", e);
            }
        }
    }
}

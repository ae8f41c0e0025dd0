/*
 * Drives one installer through fixed phases, each backed by its own ActionHandler built from the
 * shared InstallContext. Each public phase method first checks whether that phase's handler holds
 * any actions. Only then does it log a start trace, call the matching protected On hook (which by
 * default runs the handler) and log a stop trace. Subclasses pick the server role for most
 * handlers and can override the hooks. ModifyInstallContext derives a second context whose package
 * is a Lifecare.pkg extracted from a downloaded manifest artifact.
 */
using System;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using WE.Deploy.Manifests;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public abstract class BaseInstaller
    {
        /// <summary>
        /// Called from the base constructor before any derived constructor body has run, so
        /// overrides must return a role without relying on derived fields; the role is passed to
        /// the first five handlers.
        /// </summary>
        protected abstract ServerRole GetDefaultServerRole();

        public bool AbortOnError { get; }

        protected InstallContext InstallContext { get; }

        /// <summary>
        /// One handler per InstallationAction, each created once in the constructor; these are what
        /// the phase methods, GetActionCount and IsActionHandlerEmpty consult.
        /// </summary>
        protected ActionHandler PreInstallActionHandler { get; }
        protected ActionHandler InstallActionHandler { get; }
        protected ActionHandler PostInstallActionHandler { get; }
        protected ActionHandler UninstallActionHandler { get; }
        protected ActionHandler RollbackActionHandler { get; }
        protected ActionHandler ActivateFeaturesActionHandler { get; }
        protected ActionHandler PostActivateFeaturesActionHandler { get; }

        protected IInstallationParameters InstallationParameters => InstallContext.InstallationParameters;

        protected BaseInstaller(InstallContext installContext, bool abortOnError)
        {
            AbortOnError = abortOnError;
            InstallContext = installContext;

            PreInstallActionHandler = new ActionHandler(installContext, GetDefaultServerRole(), InstallationAction.PreInstall);
            InstallActionHandler = new ActionHandler(installContext, GetDefaultServerRole(), InstallationAction.Install);
            PostInstallActionHandler = new ActionHandler(installContext, GetDefaultServerRole(), InstallationAction.PostInstall);
            UninstallActionHandler = new ActionHandler(installContext, GetDefaultServerRole(), InstallationAction.Uninstall);
            RollbackActionHandler = new ActionHandler(installContext, GetDefaultServerRole(), InstallationAction.Rollback);
            // Both feature-activation handlers are fixed to CoreServer, whatever
            // GetDefaultServerRole returns.
            ActivateFeaturesActionHandler = new ActionHandler(installContext, ServerRole.CoreServer, InstallationAction.ActivateFeatures);
            PostActivateFeaturesActionHandler = new ActionHandler(installContext, ServerRole.CoreServer, InstallationAction.PostActivateFeatures);

            // Checked after the handlers are built, so a context without parameters still fails
            // construction with ArgumentNullException, but only after the handler constructors
            // have already received it.
            if (InstallContext.InstallationParameters == null)
            {
                throw new ArgumentNullException(nameof(installContext), "InstallationParameters not set");
            }
        }

        /// <summary>
        /// Returns Success without logging or calling OnPreInstall when the phase has no actions;
        /// otherwise the hook's result is passed through. Install and PostInstall follow the same
        /// pattern.
        /// </summary>
        public virtual ActionHandlerResult PreInstall()
        {
            var result = ActionHandlerResult.Success;
            if (!IsActionHandlerEmpty(InstallationAction.PreInstall))
            {
                Log.TraceMsg(LogEventType.Start, $"{GetType()}.PreInstall");
                result = OnPreInstall();
                Log.TraceMsg(LogEventType.Stop, $"{GetType()}.PreInstall");
            }

            return result;
        }

        public virtual ActionHandlerResult Install()
        {
            var result = ActionHandlerResult.Success;
            if (!IsActionHandlerEmpty(InstallationAction.Install))
            {
                Log.TraceMsg(LogEventType.Start, $"{GetType()}.Install");
                result = OnInstall();
                Log.TraceMsg(LogEventType.Stop, $"{GetType()}.Install");
            }

            return result;
        }

        public virtual ActionHandlerResult PostInstall()
        {
            var result = ActionHandlerResult.Success;
            if (!IsActionHandlerEmpty(InstallationAction.PostInstall))
            {
                Log.TraceMsg(LogEventType.Start, $"{GetType()}.PostInstall");
                result = OnPostInstall();
                Log.TraceMsg(LogEventType.Stop, $"{GetType()}.PostInstall");
            }

            return result;
        }

        /// <summary>
        /// Unlike the install phases, this and the remaining phase methods are not virtual and
        /// return nothing, so the hook's ActionHandlerResult does not reach the caller.
        /// </summary>
        public void Uninstall()
        {
            if (!IsActionHandlerEmpty(InstallationAction.Uninstall))
            {
                Log.TraceMsg(LogEventType.Start, $"{GetType()}.Uninstall");
                OnUninstall();
                Log.TraceMsg(LogEventType.Stop, $"{GetType()}.Uninstall");
            }
        }

        public void Rollback()
        {
            if (!IsActionHandlerEmpty(InstallationAction.Rollback))
            {
                Log.TraceMsg(LogEventType.Start, $"{GetType()}.Rollback");
                OnRollback();
                Log.TraceMsg(LogEventType.Stop, $"{GetType()}.Rollback");
            }
        }

        public void ActivateFeatures()
        {
            if (!IsActionHandlerEmpty(InstallationAction.ActivateFeatures))
            {
                Log.TraceMsg(LogEventType.Start, $"{GetType()}.ActivateFeatures");
                OnActivateFeatures();
                Log.TraceMsg(LogEventType.Stop, $"{GetType()}.ActivateFeatures");
            }
        }
        public void PostActivateFeatures()
        {
            if (!IsActionHandlerEmpty(InstallationAction.PostActivateFeatures))
            {
                Log.TraceMsg(LogEventType.Start, $"{GetType()}.PostActivateFeatures");
                OnPostActivateFeatures();
                Log.TraceMsg(LogEventType.Stop, $"{GetType()}.PostActivateFeatures");
            }
        }

        /// <summary>
        /// Maps each action to its handler's Count; an action with no handler here gives 0.
        /// </summary>
        public int GetActionCount(InstallationAction installationAction)
        {
            switch (installationAction)
            {
                case InstallationAction.PreInstall:
                    return PreInstallActionHandler.Count;
                case InstallationAction.Install:
                    return InstallActionHandler.Count;
                case InstallationAction.PostInstall:
                    return PostInstallActionHandler.Count;
                case InstallationAction.Uninstall:
                    return UninstallActionHandler.Count;
                case InstallationAction.Rollback:
                    return RollbackActionHandler.Count;
                case InstallationAction.ActivateFeatures:
                    return ActivateFeaturesActionHandler.Count;
                case InstallationAction.PostActivateFeatures:
                    return PostActivateFeaturesActionHandler.Count;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Gates every public phase method; an action with no handler counts as empty, so it is
        /// skipped rather than failing.
        /// </summary>
        private bool IsActionHandlerEmpty(InstallationAction installationAction)
        {
            switch (installationAction)
            {
                case InstallationAction.PreInstall:
                    return PreInstallActionHandler.IsEmpty();
                case InstallationAction.Install:
                    return InstallActionHandler.IsEmpty();
                case InstallationAction.PostInstall:
                    return PostInstallActionHandler.IsEmpty();
                case InstallationAction.Uninstall:
                    return UninstallActionHandler.IsEmpty();
                case InstallationAction.Rollback:
                    return RollbackActionHandler.IsEmpty();
                case InstallationAction.ActivateFeatures:
                    return ActivateFeaturesActionHandler.IsEmpty();
                case InstallationAction.PostActivateFeatures:
                    return PostActivateFeaturesActionHandler.IsEmpty();
                default:
                    return true;
            }
        }

        /// <summary>
        /// Default hooks just run the phase's handler. An override replaces that run, but it is
        /// only reached when the public method finds the handler non-empty, so work added in an
        /// override for a phase with no actions never executes.
        /// </summary>
        protected virtual ActionHandlerResult OnPreInstall() => PreInstallActionHandler.Run();
        protected virtual ActionHandlerResult OnInstall() => InstallActionHandler.Run();
        protected virtual ActionHandlerResult OnPostInstall() => PostInstallActionHandler.Run();
        protected virtual ActionHandlerResult OnUninstall() => UninstallActionHandler.Run();
        protected virtual ActionHandlerResult OnRollback() => RollbackActionHandler.Run();
        protected virtual ActionHandlerResult OnActivateFeatures() => ActivateFeaturesActionHandler.Run();
        protected virtual ActionHandlerResult OnPostActivateFeatures() => PostActivateFeaturesActionHandler.Run();

        protected ILog Log => InstallContext.Log;

        protected bool HasPaasServerRole => InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.PaaSServer);
        protected bool HasCoreServerRole => InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.CoreServer);

        protected bool IsSwedish => InstallContext.IsCountry("se");
        protected bool IsFinnish => InstallContext.IsCountry("fi");
        protected bool IsNorwegian => InstallContext.IsCountry("no");

        /// <summary>
        /// Returns the current context unchanged when the id is null or empty, names no manifest
        /// artifact, or names one that is not downloaded yet, so callers can use the result without
        /// checking which case applied.
        /// </summary>
        protected InstallContext ModifyInstallContext(string artifactId)
        {
            if (string.IsNullOrEmpty(artifactId))
            {
                return InstallContext;
            }

            var artifact = GetArtifact(artifactId);
            if (artifact == null)
            {
                return InstallContext;
            }

            if (!artifact.IsDownloaded())
            {
                return InstallContext;
            }

            // Opens the downloaded artifact and takes its entry named Lifecare.pkg; First throws
            // InvalidOperationException if the archive has no such entry.
            var package = new ZipArchive(artifact.GetDownloadedPath(), ZipArchiveMode.Read);
            var packageEntry = package.Entries.First(e => e.Name == "Lifecare.pkg");
            // Target is TempDirectory\<artifact id without its last extension>\Lifecare.pkg; for
            // example, id Foo.Release.zip gives TempDirectory\Foo.Release\Lifecare.pkg, so each
            // artifact gets its own folder.
            var newPackagePath = Path.Combine(Path.Combine(InstallContext.InstallationDirectories.TempDirectory, Path.GetFileNameWithoutExtension(artifact.Id)), "Lifecare.pkg");

            // An existing file at that path is reused as is, so a second call for the same
            // artifact does not extract again.
            if (!File.Exists(newPackagePath))
            {
                package.Extract(packageEntry, newPackagePath);
            }

            // Builds a fresh context that copies the current one's services, callbacks, prompts
            // and parameters and passes null as the fourth constructor argument. It records the
            // artifact as ClassicPackageArtifact and points the package at the extracted file,
            // keeping the current target directory, manifest and package information.
            return new InstallContext(InstallContext.ConfigurationManager, InstallContext.Registry, InstallContext.DatabaseConnectionFactory, null, InstallContext.LicenseHandler)
            {
                InstallationParameters = InstallContext.InstallationParameters,
                Log = InstallContext.Log,
                DatabasePrompt = InstallContext.DatabasePrompt,
                InstallId = InstallContext.InstallId,
                ExistingInstallationInfo = InstallContext.ExistingInstallationInfo,
                OnActionProgress = InstallContext.OnActionProgress,
                OnInstallationStart = InstallContext.OnInstallationStart,
                OnSystemStart = InstallContext.OnSystemStart,
                OnSystemFinish = InstallContext.OnSystemFinish,
                PasswordPrompt = InstallContext.PasswordPrompt,
                Prompt = InstallContext.Prompt,
                PasswordCache = InstallContext.PasswordCache,
                ClassicPackageArtifact = artifact,
            }.WithPackage(newPackagePath).WithTargetDir(InstallContext.TargetDirectory).WithManifest(InstallContext.ManifestReader).WithPackageInformation(InstallContext.PackageInformation);
        }

        /// <summary>
        /// True when GetArtifact finds a match, whether or not the artifact has been downloaded.
        /// </summary>
        protected bool ExistsArtifact(string artifactId)
        {
            var artifact = GetArtifact(artifactId);
            return artifact != null;
        }

        /// <summary>
        /// Finds the first manifest artifact whose id equals the given id or its release variant,
        /// compared case-insensitively with invariant culture, or null if none does.
        /// </summary>
        private IArtifact GetArtifact(string artifactId)
        {
            // Every lower-case .zip in the id is replaced, so Lifecare.zip becomes
            // Lifecare.Release.zip, while an id without .zip stays the same. A null id throws
            // here, since Replace is called on it.
            var releaseArtifactId = artifactId.Replace(".zip", ".Release.zip");
            return InstallContext.ManifestReader.GetArtifacts().FirstOrDefault(a => a.Id.Equals(artifactId, StringComparison.InvariantCultureIgnoreCase) || a.Id.Equals(releaseArtifactId, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}

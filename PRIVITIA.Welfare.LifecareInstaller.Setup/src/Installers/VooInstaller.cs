/*
 * Builds the elderly care (VOO) installer by registering actions with five handlers: install,
 * post-install, uninstall, activate features and post-activate features. Install uses the same
 * stop, extract and start sandwich on StoppedBrokers and TsbFilter as the other subsystems, then
 * copies scripts, sets the public address, registers COM servers and builds the database.
 * Activation repeats the script copy and database step, this time from the packaged zip files. The
 * overrides give a combined server role, the "VOO." TSB prefix and the display name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    /// <summary>Installs the elderly care (VOO) server part, its scripts and its database, like the other classic subsystems.</summary>
    public class VooInstaller : BaseSystemInstaller, ISystemInstaller
    {
        /// <summary>
        /// False here, where VelletecInstaller passes true.
        /// </summary>
        public VooInstaller(InstallContext installContext) : base(installContext, false, "VOOServer", "VOOClient")
        {
            Log.TraceMsg(LogEventType.Information, "Initializing {0} {1}", nameof(VooInstaller), installContext.Package);

            InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Stop, TsbFilter));
            InstallActionHandler.Add(new FileExtractAction(installContext, ServerPart, ServerDefinitionFileUri));
            InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Start, TsbFilter));
            InstallActionHandler.Add(new SetMetaServiceUriAction(installContext));
            // CopyScriptsAction is registered again for activation, so scripts are copied in both
            // phases.
            InstallActionHandler.Add(new CopyScriptsAction(installContext));
            InstallActionHandler.Add(new PublicAddressAction(installContext, SubSystem.Voo));
            // The true flag pairs with the false passed to the same action on uninstall.
            InstallActionHandler.Add(new RegisterComServerAction(installContext, ServerDefinitionFileUri, true), ActionImportance.Normal);
            // The database step is the only install action registered as Important.
            InstallActionHandler.Add(new DatabaseAction(installContext, ServerDefinitionFileUri), ActionImportance.Important);
            InstallActionHandler.Add(new WindowsServiceAction(installContext, ServerDefinitionFileUri), ActionImportance.Normal);
            InstallActionHandler.Add(new BatchAction(installContext, ServerDefinitionFileUri), ActionImportance.Normal);
            InstallActionHandler.Add(new ApplicationAction(installContext, ServerDefinitionFileUri));

            PostInstallActionHandler.Add(new ClassicInstallationPackageAction(installContext));

            // Uninstall holds only this COM action, built with false instead of the true used
            // during install.
            UninstallActionHandler.Add(new RegisterComServerAction(installContext, ServerDefinitionFileUri, false), ActionImportance.Normal);

            ActivateFeaturesActionHandler.Add(new CopyScriptsAction(installContext));
            ActivateFeaturesActionHandler.Add(new ActivateLicensedFeaturesAction(installContext, SubSystem.Voo));
            // The package path is the imp script packages directory joined with the file name,
            // e.g. ImpScriptPackagesDirectory\WE.ElderlyCare.TssScript.zip.
            ActivateFeaturesActionHandler.Add(new TssScriptPackageAction(installContext, ServerDefinitionFileUri, SubSystem.Voo,
                Path.Combine(installContext.InstallationDirectories.ImpScriptPackagesDirectory, "WE.ElderlyCare.TssScript.zip")));
            // Unlike the install-time DatabaseAction, this one is given an explicit database
            // package zip, and it is again Important.
            ActivateFeaturesActionHandler.Add(new DatabaseAction(installContext, ServerDefinitionFileUri,
                Path.Combine(installContext.InstallationDirectories.DatabasePackagesDirectory, "WE.ElderlyCare.Database.zip")), ActionImportance.Important);

            // Runs in a separate handler that is filled only for activation follow-up.
            PostActivateFeaturesActionHandler.Add(new OperationalWsAction(installContext, SubSystem.Voo));
        }

        /// <summary>
        /// A bitwise OR of four roles, so the default covers server, front, back and integration at
        /// once.
        /// </summary>
        protected override ServerRole GetDefaultServerRole() => ServerRole.Server | ServerRole.Front | ServerRole.Back | ServerRole.Integration;

        protected override string[] TsbFilterPrefix => new[] { "VOO." };

        protected override string TsbFilterKey => "VOOTsbFilter";

        /// <summary>
        /// The display name differs from the "VOO." TSB prefix and the SubSystem.Voo value.
        /// </summary>
        public string Name => "ElderlyCare";

        public IEnumerable<ParameterItem> VerifyDependencies() => InstallActionHandler.VerifyDependencies().ToList();
    }
}

/*
 * Sets up the installer named "Common" for the server and client parts passed to the base class as
 * "XFilesServer" and "XFilesClient". Its constructor fills the base class's install, post-install,
 * uninstall, activate-features and post-activate-features handlers. Each action is registered with
 * the installation types, server role and importance it applies to. VerifyDependencies combines
 * the domain-name checks of an XFilesDependencyValidator with the checks of the registered install
 * actions. The two overridden TSB properties give the broker filter prefixes and the filter key
 * for this installer.
 */
using System.Collections.Generic;
using System.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.DependencyValidators;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    public class XFilesInstaller : BaseSystemInstaller, ISystemInstaller
    {
        #region ISystemInstaller Members

        public string Name
        {
            get { return "Common"; }
        }


        public XFilesInstaller(InstallContext installContext)
            : base(installContext, true, "XFilesServer", "XFilesClient")
        {
            Log.TraceMsg(LogEventType.Verbose, "Initializing {0} {1}", 
                nameof(XFilesInstaller), installContext.Package);

            // On upgrade, a broker stop action and a broker start action are added around the
            // server file extraction. Both receive the same StoppedBrokers and TsbFilter.
            InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Stop, TsbFilter), InstallationType.Upgrade);
            InstallActionHandler.Add(new FileExtractAction(installContext, ServerPart, ServerDefinitionFileUri), InstallationType.Upgrade | InstallationType.Reinstall | InstallationType.Install);
            InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Start, TsbFilter), InstallationType.Upgrade);

            // Client files are extracted only for the Client role, and for every installation
            // type.
            InstallActionHandler.Add(new FileExtractAction(installContext, ClientPart), ServerRole.Client, InstallationType.All);
            
            // This action is added with no installation type, role or importance, so the handler's
            // defaults apply.
            InstallActionHandler.Add(new SetMetaServiceUriAction(installContext));

            // The same COM registration action is added here with true for upgrades, and at
            // uninstall with false, both using the server definition file.
            InstallActionHandler.Add(new RegisterComServerAction(installContext, ServerDefinitionFileUri, true), InstallationType.Upgrade, ActionImportance.Normal);

            InstallActionHandler.Add(new WindowsServiceAction(InstallContext, ServerDefinitionFileUri), InstallationType.Upgrade, ActionImportance.Normal);
            InstallActionHandler.Add(new BatchAction(InstallContext, ServerDefinitionFileUri), InstallationType.Upgrade | InstallationType.Reinstall, ActionImportance.Normal);

            InstallActionHandler.Add(new ApplicationAction(installContext, ServerDefinitionFileUri), InstallationType.Upgrade);


            // After installation, the TCU action for Gem runs only for the Client role, using the
            // client part and the client definition file.
            PostInstallActionHandler.Add(new TcuAction(installContext, SubSystem.Gem, ClientPart, ClientDefinitionFileUri), ServerRole.Client, InstallationType.All);

            PostInstallActionHandler.Add(new GemKatalogerAction(installContext), InstallationType.Upgrade, ActionImportance.Normal);

            PostInstallActionHandler.Add(new ClassicInstallationPackageAction(installContext));


            UninstallActionHandler.Add(new RegisterComServerAction(installContext, ServerDefinitionFileUri, false), ActionImportance.Normal);

            ActivateFeaturesActionHandler.Add(new TssScriptPackageAction(installContext, ServerDefinitionFileUri, SubSystem.Gem, GetImpScriptPackagePath(installContext)));
            PostActivateFeaturesActionHandler.Add(new OperationalWsAction(installContext, SubSystem.Gem));
        }


        #endregion

        /// <summary>
        /// Without other settings, the installer targets all five of these roles combined.
        /// </summary>
        protected override ServerRole GetDefaultServerRole()
        {
            return ServerRole.Core | ServerRole.Client | ServerRole.DbServer | ServerRole.DbClient | ServerRole.Meta;
        }


        /// <summary>
        /// The validator's domain-name results come first, followed by the install actions' own
        /// results. The list is empty when neither reports anything.
        /// </summary>
        public IEnumerable<ParameterItem> VerifyDependencies()
        {
            List<ParameterItem> result = new List<ParameterItem>();
            XFilesDependencyValidator gemDependencyValidator = new XFilesDependencyValidator(InstallContext);
            result.AddRange(gemDependencyValidator.CheckParameters(InstallationParameters.DomainNames));
            // Run Action verify dependencies
            result.AddRange(InstallActionHandler.VerifyDependencies());
            return result;
        }

        protected override string[] TsbFilterPrefix
        {
            get
            {
              
                // A new array is returned on each read, so callers can't change the shared
                // prefixes.
                return new[] { "Gem.PAServer.", "Gem.Server.", "XV." };
            }
        }

        protected override string TsbFilterKey
        {
            get
            {
                return "GemTsbFilter";
            }

        }

        /// <summary>
        /// Joins the fixed zip file name onto the configured ImpScriptPackagesDirectory. This is
        /// evaluated once, when the constructor adds the TssScriptPackageAction.
        /// </summary>
        private static string GetImpScriptPackagePath(IInstallContext installContext)
        {
            return Path.Combine(installContext.InstallationDirectories.ImpScriptPackagesDirectory, "PRIVITIA.Welfare.Classic.XFiles.TssScript.zip");
        }

    }
}

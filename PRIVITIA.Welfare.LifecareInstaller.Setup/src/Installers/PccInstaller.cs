/*
 * Wires up the PCC subsystem on top of BaseSystemInstaller, passing it true and the two part names
 * "PCCServer" and "PCCClient". The constructor fills six action handlers. Install steps extract,
 * register and configure the server and client parts, and post-install steps handle the client
 * part and the classic installation package. A COM server step runs on uninstall, and the feature
 * activation handlers run a script package, copy scripts and add an operational web service step.
 * VerifyDependencies combines the PCC validator's domain name check with the install handler's own
 * report.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    using System.Collections.Generic;
    using System.IO;
    using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
    using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
    using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
    using PRIVITIA.Welfare.LifecareInstaller.Setup.DependencyValidators;
    using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
    using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

    /// <summary>
    /// The PCC system installer.
    /// </summary>
    public class PccInstaller : BaseSystemInstaller, ISystemInstaller
    {
        /// <summary>Gets the name.</summary>
        public string Name => "Common";

        /// <summary>Initializes a new instance of the <see cref="PccInstaller"/> class.</summary>
        /// <param name="installContext">The install context.</param>
        public PccInstaller(Entities.InstallContext installContext) : base(installContext, true, "PCCServer", "PCCClient")
        {
            Log.TraceMsg(LogEventType.Information, "Initializing {0} {1}", "PccInstaller", installContext.Package);

            // The stop and start TsbAction share the same StoppedBrokers value and the same
            // TsbFilter. Because they are registered on either side of the server file extraction,
            // the extraction sits between them in the install list.
            this.InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Stop, this.TsbFilter), InstallationType.Client);
            this.InstallActionHandler.Add(new FileExtractAction(installContext, ServerPart, this.ServerDefinitionFileUri), InstallationType.Client | InstallationType.ClientRegistry | InstallationType.Setup | InstallationType.Script | InstallationType.Database);
            this.InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Start, this.TsbFilter), InstallationType.Client);
            // The client part is extracted with no definition file, and only for WebServer with
            // InstallationType.WebFrontend; the post-install TcuAction below uses the same part
            // and the same filter.
            this.InstallActionHandler.Add(new FileExtractAction(installContext, ClientPart, null), ServerRole.WebServer, InstallationType.WebFrontend);
            this.InstallActionHandler.Add(new SetMetaServiceUriAction(installContext));
            this.InstallActionHandler.Add(new CopyScriptsAction(installContext), ServerRole.WebServer, InstallationType.Script | InstallationType.Setup);
            this.InstallActionHandler.Add(new TssDomainValuesAction(installContext, SubSystem.PCC), ServerRole.WebServer, InstallationType.Setup);
            // Registered with true here; the uninstall handler adds the same action type over the
            // same definition file with false.
            this.InstallActionHandler.Add(new RegisterComServerAction(installContext, this.ServerDefinitionFileUri, true), InstallationType.Client, ActionImportance.Normal);
            this.InstallActionHandler.Add(new TitanConfigFilesAction(installContext, null), InstallationType.Server);
            // The Windows service, batch and application steps all read the server definition
            // file; the service and batch steps are registered with Normal importance.
            this.InstallActionHandler.Add(new WindowsServiceAction(this.InstallContext, this.ServerDefinitionFileUri, null), InstallationType.Client, ActionImportance.Normal);
            this.InstallActionHandler.Add(new BatchAction(this.InstallContext, this.ServerDefinitionFileUri), InstallationType.Client | InstallationType.ClientRegistry, ActionImportance.Normal);
            this.InstallActionHandler.Add(new ApplicationAction(installContext, this.ServerDefinitionFileUri, null), InstallationType.Client);
            this.PostInstallActionHandler.Add(new TcuAction(installContext, SubSystem.PCC, ClientPart, this.ClientDefinitionFileUri), ServerRole.WebServer, InstallationType.WebFrontend);
            this.PostInstallActionHandler.Add(new ClassicInstallationPackageAction(installContext));

            // uninstall
            this.UninstallActionHandler.Add(new RegisterComServerAction(installContext, this.ServerDefinitionFileUri, false), ActionImportance.Normal);

            // feature activation
            this.ActivateFeaturesActionHandler.Add(new TssScriptPackageAction(installContext, this.ServerDefinitionFileUri, SubSystem.PCC, GetImpScriptPackagePath(installContext)));
            // CopyScriptsAction appears twice: in the install handler, filtered to WebServer with
            // Script or Setup, and here in feature activation with no filter.
            this.ActivateFeaturesActionHandler.Add(new CopyScriptsAction(installContext));

            // post feature activation
            this.PostActivateFeaturesActionHandler.Add(new OperationalWsAction(installContext, SubSystem.Common, null));
        }

        /// <summary>Gets the default server role.</summary>
        /// <returns>The <see cref="ServerRole"/>.</returns>
        protected override ServerRole GetDefaultServerRole()
        {
            // Same five-role default as the other installers in this folder.
            return ServerRole.AppServer | ServerRole.WebApiServer | ServerRole.WebServer | ServerRole.DatabaseServer | ServerRole.MetadataServer;
        }

        /// <summary>Verify dependencies.</summary>
        /// <returns>Missing dependency list.</returns>
        public IEnumerable<ParameterItem> VerifyDependencies()
        {
            var missingParameterItems = new List<ParameterItem>();
            var dependencyValidator = new PccDependencyValidator(this.InstallContext);

            // Uses PccDependencyValidator rather than the general validator, then appends what the
            // install handler reports.
            missingParameterItems.AddRange(dependencyValidator.CheckParameters(InstallationParameters.DomainNames));
            missingParameterItems.AddRange(this.InstallActionHandler.VerifyDependencies());

            return missingParameterItems;
        }

        /// <summary>Gets the tsb filter prefix.</summary>
        /// <value>The tsb filter prefix.</value>
        protected override string[] TsbFilterPrefix => new[] { "PCC.", "CDS.", "VoO.", "IFO.", "BoU.", "BoU_Gy.", "BoU_Ks.", "BoU_Pr." };

        /// <summary>Gets the tsb filter key.</summary>
        /// <value>The tsb filter key.</value>
        protected override string TsbFilterKey => "PCCTsbFilter";

        /// <summary>
        /// Get the default TSS script part path
        /// </summary>
        /// <param name="installContext">Install context.</param>
        /// <returns>The TSS script file path.</returns>
        private static string GetImpScriptPackagePath(IInstallContext installContext)
        {
            // The package file name is fixed, so the path varies only with the context's
            // ImpScriptPackagesDirectory. It is computed once, when the feature activation action
            // is created in the constructor.
            return Path.Combine(installContext.InstallationDirectories.ImpScriptPackagesDirectory, "PRIVITIA.Welfare.Classic.PCC.TssScript.zip");
        }
    }
}

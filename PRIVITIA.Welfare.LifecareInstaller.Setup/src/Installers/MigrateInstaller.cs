/*
 * Registers the migration steps with abortOnError set to true: two meta service protocol steps in
 * the pre-install handler, then a MIB configuration migration and a move to database packages in
 * the install handler. VerifyDependencies joins the DomainNames parameter check with whatever the
 * install handler reports.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    using System.Collections.Generic;
    using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
    using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
    using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
    using PRIVITIA.Welfare.LifecareInstaller.Setup.DependencyValidators;
    using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
    using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

    /// <summary>
    /// The migration installer.
    /// </summary>
    public class MigrateInstaller : BaseInstaller, ISystemInstaller
    {
        /// <summary>Gets the name.</summary>
        public string Name => "Common";

        /// <summary>
        /// Initializes a new instance of the <see cref="MigrateInstaller"/> class.
        /// </summary>
        /// <param name="installContext">The install context.</param>
        public MigrateInstaller(Entities.InstallContext installContext) : base(installContext, abortOnError: true)
        {
            Log.TraceMsg(LogEventType.Information, "Initializing {0} {1}", "MigrateInstaller", installContext.Package);
            // The preparation step is added before the protocol change itself, so it comes first
            // in the pre-install list. Both get the negation of HasPaasServerRole as their last
            // argument, read once while the constructor runs.
            this.PreInstallActionHandler.Add(new ChangeMetaServiceProtocolPreparationAction(installContext), InstallationType.Client | InstallationType.ClientRegistry, !this.HasPaasServerRole);
            this.PreInstallActionHandler.Add(new ChangeMetaServiceProtocolAction(installContext), InstallationType.Client | InstallationType.ClientRegistry, !this.HasPaasServerRole);
            // Added without a role or installation-type argument, unlike the database-package
            // migration below, which is limited to WebServer and InstallationType.Database.
            this.InstallActionHandler.Add(new MigrateMibConfigAction(this.InstallContext));
            this.InstallActionHandler.Add(new MigrateToDatabasePackagesAction(this.InstallContext), ServerRole.WebServer, InstallationType.Database);
        }

        /// <summary>Gets the default server role.</summary>
        /// <returns>The <see cref="ServerRole"/>.</returns>
        protected override ServerRole GetDefaultServerRole()
        {
            return ServerRole.AppServer | ServerRole.WebApiServer | ServerRole.WebServer | ServerRole.DatabaseServer | ServerRole.MetadataServer;
        }

        /// <summary>Verify dependencies.</summary>
        /// <returns>Missing dependency list.</returns>
        public IEnumerable<ParameterItem> VerifyDependencies()
        {
            var missingParameterItems = new List<ParameterItem>();
            var dependencyValidator = new LifecareInstallerDependencyValidator(this.InstallContext);

            // Missing items from both sources go into one list; only the install handler is asked,
            // not the pre-install handler.
            missingParameterItems.AddRange(dependencyValidator.CheckParameters(InstallationParameters.DomainNames));
            missingParameterItems.AddRange(this.InstallActionHandler.VerifyDependencies());

            return missingParameterItems;
        }
    }
}

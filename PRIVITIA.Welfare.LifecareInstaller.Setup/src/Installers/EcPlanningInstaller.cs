/*
 * Builds the EcPlanning installer by registering actions in its constructor, following the same
 * pattern as the Education installer with fewer steps. It covers server file extraction, script
 * copy and run, and IIS application setup, then feature activation and the operational web
 * service. Unlike the Education installer, it registers no TSB stop or start, database, ini file,
 * uninstall or client actions, and VerifyDependencies reports nothing.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    /// <summary>
    /// Installer for the EcPlanning subsystem
    /// </summary>
    public class EcPlanningInstaller : BaseSystemInstaller, ISystemInstaller
    {
        /// <inheritdoc />
        public string Name { get { return "EcPlanning"; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="installContext">The install context</param>
        public EcPlanningInstaller(InstallContext installContext) : base(installContext, false, "EcPlanningServer", "EcPlanningClient")
        {
            Log.TraceMsg(LogEventType.Information, "Initializing {0} {1}", "EcPlanningInstaller", installContext.Package);

            /* Server file extraction. */
            InstallActionHandler.Add(new FileExtractAction(installContext, ServerPart, ServerDefinitionFileUri), ServerRoleUtils.AllServerRoles, InstallationType.ClassicUpgrade | InstallationType.TranslationPatch | InstallationType.UnknownPatch);

            // The script steps are limited to the Bou role and ClassicInstall even though the
            // default role is Database and Web. They are registered again in
            // ActivateFeaturesActionHandler without any filters.
            InstallActionHandler.Add(new CopyScriptsAction(installContext), ServerRole.Bou, InstallationType.ClassicInstall);
            InstallActionHandler.Add(new ScriptAction(installContext, SubSystem.EcPlanning), ServerRole.Bou, InstallationType.ClassicInstall);

            /* IIS setup */
            InstallActionHandler.Add(new ApplicationAction(installContext, ServerDefinitionFileUri), InstallationType.ClassicUpgrade);

            ActivateFeaturesActionHandler.Add(new CopyScriptsAction(installContext));
            ActivateFeaturesActionHandler.Add(new ScriptAction(installContext, SubSystem.EcPlanning));
            ActivateFeaturesActionHandler.Add(new ActivateLicensedFeaturesAction(installContext, SubSystem.EcPlanning));

            PostActivateFeaturesActionHandler.Add(new OperationalWsAction(installContext, SubSystem.EcPlanning));
        }

        /// <inheritdoc />
        protected override ServerRole GetDefaultServerRole()
        {
            return ServerRole.Database | ServerRole.Web;
        }

        /// <inheritdoc />
        public IEnumerable<ParameterItem> VerifyDependencies()
        {
            // Returns a new empty list, so this subsystem never reports any dependency problem.
            return new List<ParameterItem>();
        }
    }
}

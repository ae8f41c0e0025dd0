/*
 * Registers only post-install steps, with abortOnError set to false. These are a readme step over
 * nearly every installation type, an endpoint diagnosis for ClientRegistry, and a stop followed by
 * a start of the event system service on web servers. It reports no dependencies.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    using System.Collections.Generic;
    using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
    using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
    using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
    using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
    using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

    /// <summary>
    /// The post installer.
    /// </summary>
    public class PostInstaller : BaseInstaller, ISystemInstaller
    {
        /// <summary>Gets the name.</summary>
        public string Name => "Common";

        /// <summary>
        /// Initializes a new instance of the <see cref="PostInstaller"/> class.
        /// </summary>
        /// <param name="installContext">The install context.</param>
        public PostInstaller(Entities.InstallContext installContext) : base(installContext, abortOnError: false)
        {
            Log.TraceMsg(LogEventType.Information, "Initializing {0} {1}", "PostInstaller", installContext.Package);
            // The readme and diagnosis steps are marked Important, while the two event service
            // steps are added without an importance argument.
            this.PostInstallActionHandler.Add(new ReadMeAction(installContext, null), InstallationType.ClientUi | InstallationType.ClientRegistry | InstallationType.Script | InstallationType.Database | InstallationType.Setup | InstallationType.Server | InstallationType.Client | InstallationType.WebFrontend, ActionImportance.Important);
            this.PostInstallActionHandler.Add(new DiagnoseEndpointsAction(installContext), InstallationType.ClientRegistry, ActionImportance.Important);
            // Stop is registered before Start, so in the post-install list the two steps form a
            // stop-then-start pair on WebServer.
            this.PostInstallActionHandler.Add(new EventSystemServiceAction(installContext, ServiceHandlingType.Stop), ServerRole.WebServer);
            this.PostInstallActionHandler.Add(new EventSystemServiceAction(installContext, ServiceHandlingType.Start), ServerRole.WebServer);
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
            // A new empty list on each call, so this installer never reports a missing parameter.
            return new List<ParameterItem>();
        }
    }
}

using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    /// <summary>
    /// Prepares TSS for the Velletec platform before the systems are installed: the local installation user
    /// and its system role.
    /// </summary>
    public class BootstrapInstaller : BaseInstaller, ISystemInstaller
    {
        public BootstrapInstaller(InstallContext installContext) : base(installContext, true)
        {
            Log.TraceMsg(LogEventType.Information, "Initializing {0} {1}", nameof(BootstrapInstaller), installContext.Package);

            InstallActionHandler.Add(new TssLocalUserAction(installContext), ActionImportance.Important);
            InstallActionHandler.Add(new AddSysRoleToInstallationUser(installContext), ActionImportance.Important);
        }

        protected override ServerRole GetDefaultServerRole() => ServerRole.CoreServer;

        public string Name => "Bootstrap";

        public IEnumerable<ParameterItem> VerifyDependencies() => InstallActionHandler.VerifyDependencies();
    }
}

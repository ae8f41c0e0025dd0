using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    /// <summary>
    /// On a database server that is not an SQL Server (ASP database for BOU), writes the BOU database
    /// parameters and runs its scripts.
    /// </summary>
    public class AspInstaller : BaseInstaller, ISystemInstaller
    {
        public AspInstaller(InstallContext installContext) : base(installContext, false)
        {
            Log.TraceMsg(LogEventType.Information, "Initializing {0} {1}", nameof(AspInstaller), installContext.Package);

            InstallActionHandler.Add(new CopyScriptsAction(installContext));
            InstallActionHandler.Add(new ScriptAction(installContext, SubSystem.Bou), ActionImportance.Important);
            PostInstallActionHandler.Add(new DatabaseParametersAction(installContext, SubSystem.Bou, "BoU", "BOU"), ActionImportance.Important);
        }

        protected override ServerRole GetDefaultServerRole() => ServerRole.DB;

        public string Name => "ASP";

        public IEnumerable<ParameterItem> VerifyDependencies() => InstallActionHandler.VerifyDependencies();
    }
}

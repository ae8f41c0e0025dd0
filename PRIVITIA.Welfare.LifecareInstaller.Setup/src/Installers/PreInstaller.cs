using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    /// <summary>
    /// Runs first: stops the agents and backs up the TSS configuration before anything is replaced, cleans
    /// out what the installation no longer holds, and starts the agents again at the end.
    /// </summary>
    public class PreInstaller : BaseInstaller, ISystemInstaller
    {
        private readonly List<string> _stoppedAgents = new List<string>();

        public PreInstaller(InstallContext installContext) : base(installContext, true)
        {
            Log.TraceMsg(LogEventType.Information, "Initializing {0} {1}", nameof(PreInstaller), installContext.Package);

            PreInstallActionHandler.Add(new AgentServicesAction(installContext, _stoppedAgents, ServiceHandlingType.Stop), ActionImportance.Important);
            PreInstallActionHandler.Add(new BackupTssConfigurationAction(installContext), ActionImportance.Important);
            PreInstallActionHandler.Add(new CleanAction(installContext), ActionImportance.Normal);

            InstallActionHandler.Add(new WinEventLogInstallAction(installContext), ActionImportance.Normal);
            InstallActionHandler.Add(new DeleteObseleteIisSitesAction(installContext), ActionImportance.Normal);
            InstallActionHandler.Add(new DeleteObseleteIisApplicationsAction(installContext), ActionImportance.Normal);
            InstallActionHandler.Add(new DeleteObseleteIisApplicationPoolsAction(installContext), ActionImportance.Normal);
            InstallActionHandler.Add(new DeleteObseleteDatabaseObjectsAction(installContext), ActionImportance.Normal);

            PostInstallActionHandler.Add(new AddBuildInformationAction(installContext, HasPaasServerRole), ActionImportance.Normal);
            PostInstallActionHandler.Add(new AgentServicesAction(installContext, _stoppedAgents, ServiceHandlingType.Start), ActionImportance.Normal);

            RollbackActionHandler.Add(new AgentServicesAction(installContext, _stoppedAgents, ServiceHandlingType.Start), ActionImportance.Normal);
        }

        protected override ServerRole GetDefaultServerRole() => ServerRole.None;

        public string Name => "PreInstaller";

        public IEnumerable<ParameterItem> VerifyDependencies()
        {
            return PreInstallActionHandler.VerifyDependencies().Concat(InstallActionHandler.VerifyDependencies()).ToList();
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    /// <summary>Installs the Titan server: its files, COM servers, services, batches, applications and configuration.</summary>
    public class TitanInstaller : BaseSystemInstaller, ISystemInstaller
    {
        public TitanInstaller(InstallContext installContext) : base(installContext, true, "TitanServer", "TitanClient")
        {
            Log.TraceMsg(LogEventType.Information, "Initializing {0} {1}", nameof(TitanInstaller), installContext.Package);

            InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Stop, TsbFilter));
            InstallActionHandler.Add(new FileExtractAction(installContext, ServerPart, ServerDefinitionFileUri));
            InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Start, TsbFilter));
            InstallActionHandler.Add(new SetMetaServiceUriAction(installContext));
            InstallActionHandler.Add(new TitanConfigFilesAction(installContext));
            InstallActionHandler.Add(new RegisterComServerAction(installContext, ServerDefinitionFileUri, true), ActionImportance.Normal);
            InstallActionHandler.Add(new WindowsServiceAction(installContext, ServerDefinitionFileUri), ActionImportance.Normal);
            InstallActionHandler.Add(new BatchAction(installContext, ServerDefinitionFileUri), ActionImportance.Normal);
            InstallActionHandler.Add(new ApplicationAction(installContext, ServerDefinitionFileUri));

            PostInstallActionHandler.Add(new TcuAction(installContext, SubSystem.Titan, ClientPart, ClientDefinitionFileUri));
            PostInstallActionHandler.Add(new ClassicInstallationPackageAction(installContext));

            UninstallActionHandler.Add(new RegisterComServerAction(installContext, ServerDefinitionFileUri, false), ActionImportance.Normal);
        }

        protected override ServerRole GetDefaultServerRole() => ServerRole.CoreServer;

        protected override string[] TsbFilterPrefix => new[] { "Titan." };

        protected override string TsbFilterKey => "TitanTsbFilter";

        public string Name => "Titan";

        public IEnumerable<ParameterItem> VerifyDependencies() => InstallActionHandler.VerifyDependencies().ToList();
    }
}

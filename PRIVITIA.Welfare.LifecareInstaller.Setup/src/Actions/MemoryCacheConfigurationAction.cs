using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>
    /// When the memory cache is enabled, restarts the memory cache service after its package is installed,
    /// so that it runs with the configuration just deployed.
    /// </summary>
    public class MemoryCacheConfigurationAction : ServiceBaseAction
    {
        private const string MemoryCacheService = "Bramezo Memory Cache";

        public MemoryCacheConfigurationAction(IInstallContext installContext) : base(installContext)
        {
        }

        public override string Description => "Configuring memory cache";

        public override bool ShouldBeAdded() => InstallationParameters.GetValue("MemoryCacheEnabled", "false").IsBool(true);

        protected override void Run()
        {
            if (!ServiceExist(MemoryCacheService))
            {
                Log.TraceMsg(LogEventType.Warning, "Service {0} doesn't exist", MemoryCacheService);
                return;
            }

            StopService(MemoryCacheService, 70);
            StartService(MemoryCacheService, 40);
        }
    }
}

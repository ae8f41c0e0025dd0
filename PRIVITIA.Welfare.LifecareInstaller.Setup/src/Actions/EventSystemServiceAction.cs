/*
 * Stops or starts the EventSystem service with the ServiceBaseAction helpers, depending on the
 * handling type given to the constructor. If the service is not installed, this is logged and the
 * action ends without error.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>Stops or starts the Windows event system service (COM+ Event System) around the web server's installation.</summary>
    public class EventSystemServiceAction : ServiceBaseAction
    {
        private const string EventSystemService = "EventSystem";

        private readonly ServiceHandlingType _serviceHandlingType;

        public EventSystemServiceAction(IInstallContext installContext, ServiceHandlingType serviceHandlingType) : base(installContext)
        {
            _serviceHandlingType = serviceHandlingType;
        }

        public override string Description => _serviceHandlingType == ServiceHandlingType.Stop ? "Stopping event system" : "Starting event system";

        /// <summary>
        /// Any other handling type keeps the action out of the run. So Run's else branch is reached
        /// only for Start.
        /// </summary>
        public override bool ShouldBeAdded() => _serviceHandlingType == ServiceHandlingType.Stop || _serviceHandlingType == ServiceHandlingType.Start;

        protected override void Run()
        {
            if (!ServiceExist(EventSystemService))
            {
                Log.TraceMsg(LogEventType.Information, "Service {0} doesn't exist", EventSystemService);
                return;
            }

            if (_serviceHandlingType == ServiceHandlingType.Stop)
            {
                // Both timeouts are in seconds: up to 70 to stop and up to 40 to start. If either
                // runs out, the helper's wait throws.
                StopService(EventSystemService, 70);
            }
            else
            {
                StartService(EventSystemService, 40);
            }
        }
    }
}

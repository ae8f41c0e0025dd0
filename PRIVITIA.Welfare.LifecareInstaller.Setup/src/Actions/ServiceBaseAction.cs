/*
 * Gives service actions three helpers. ServiceExist checks the installed services, ignoring case.
 * StopService and StartService return at once if the service is already in the wanted state, and
 * do not issue a command already pending. Then they wait for the final state. The stop and start
 * helpers do not check that the service exists, so callers call ServiceExist first.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>
    /// Base of the actions that stop and start Windows services; timeouts are in seconds.
    /// </summary>
    public abstract class ServiceBaseAction : BaseAction, IAction
    {
        protected ServiceBaseAction(IInstallContext installContext) : base(installContext)
        {
        }

        public abstract string Description { get; }

        public abstract bool ShouldBeAdded();

        protected bool ServiceExist(string serviceName)
        {
            // Compares against service names, not display names, ignoring case.
            return ServiceController.GetServices().Any(s => s.ServiceName.Equals(serviceName, StringComparison.InvariantCultureIgnoreCase));
        }

        protected void StopService(string serviceName, int timeoutSeconds)
        {
            using (var controller = new ServiceController(serviceName))
            {
                if (controller.Status == ServiceControllerStatus.Stopped)
                {
                    return;
                }

                // A service that is already stopping is only waited for.
                if (controller.Status != ServiceControllerStatus.StopPending)
                {
                    controller.Stop();
                }

                // WaitForStatus throws a System.ServiceProcess.TimeoutException if the state is
                // not reached in time. So the log line below is written only on success.
                controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(timeoutSeconds));
                Log.TraceMsg(LogEventType.Information, "Service {0} stopped", serviceName);
            }
        }

        protected void StartService(string serviceName, int timeoutSeconds)
        {
            using (var controller = new ServiceController(serviceName))
            {
                if (controller.Status == ServiceControllerStatus.Running)
                {
                    return;
                }

                // Same pattern as StopService: a service that is already starting is only waited
                // for.
                if (controller.Status != ServiceControllerStatus.StartPending)
                {
                    controller.Start();
                }

                controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(timeoutSeconds));
                Log.TraceMsg(LogEventType.Information, "Service {0} started", serviceName);
            }
        }
    }
}

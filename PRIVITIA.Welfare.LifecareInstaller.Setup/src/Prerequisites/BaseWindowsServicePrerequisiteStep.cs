using System;
using System.Linq;
using System.ServiceProcess;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    /// <summary>
    /// A prerequisite on a Windows service: reads its status and starts it when needed.
    /// </summary>
    public abstract class BaseWindowsServicePrerequisiteStep : BasePrerequisiteStep
    {
        private static readonly TimeSpan StartTimeout = TimeSpan.FromSeconds(60);

        protected bool ServiceExist(string serviceName)
        {
            return ServiceController.GetServices().Any(s => s.ServiceName.Equals(serviceName, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>The status of the service, or null when the service is missing or cannot be read.</summary>
        protected ServiceControllerStatus? GetServiceStatus(string serviceName)
        {
            try
            {
                using (var controller = new ServiceController(serviceName))
                {
                    return controller.Status;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Starts the service and waits for it to run; false when it could not be started.</summary>
        protected bool StartService(string serviceName)
        {
            try
            {
                using (var controller = new ServiceController(serviceName))
                {
                    if (controller.Status != ServiceControllerStatus.Running)
                    {
                        controller.Start();
                        controller.WaitForStatus(ServiceControllerStatus.Running, StartTimeout);
                    }

                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

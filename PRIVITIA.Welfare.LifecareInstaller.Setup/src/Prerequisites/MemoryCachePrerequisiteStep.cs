/*
 * Makes sure the named cache service is running, starting it when needed, as in the IIS step. The
 * difference is that a machine without the service passes outright, so the step only enforces the
 * running state where the service is installed.
 */
using System.Collections.Generic;
using System.ServiceProcess;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    public class MemoryCachePrerequisiteStep : BaseWindowsServicePrerequisiteStep
    {
        private string ServiceName { get { return "Bramezo Memory Cache"; } }

        public override string Name
        {
            get { return ServiceName + " validation."; }
        }

        public override IEnumerable<string> Dependencies
        {
            get { return new List<string> { ServiceName + " is required to be started" }; }
        }

        protected override PrerequisiteStepStatus OnValidate()
        {
            InstructionList.Clear();

            // The existence check comes first, so GetServiceStatus is never called for a service
            // that is not there, and its absence is not reported as an error.
            if (!ServiceExist(ServiceName)) { return PrerequisiteStepStatus.Valid; }

            var serviceStatus = GetServiceStatus(ServiceName);
            if (serviceStatus == null)
            {
                InstructionList.Add("Failed to verify if " + ServiceName + " is started. " + System.Environment.NewLine + "Check event log for more information.");
                return PrerequisiteStepStatus.Invalid;
            }

            // Any state other than Running falls through to a start attempt. A successful start
            // makes the step Valid without any instruction.
            if (serviceStatus == ServiceControllerStatus.Running) { return PrerequisiteStepStatus.Valid; }

            if (!StartService(ServiceName))
            {
                InstructionList.Add("Failed to start " + ServiceName + ". " + System.Environment.NewLine + "Check event log for more information.");
                return PrerequisiteStepStatus.Invalid;
            }
            return PrerequisiteStepStatus.Valid;
        }
    }
}

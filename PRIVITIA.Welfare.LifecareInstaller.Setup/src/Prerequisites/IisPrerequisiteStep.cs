/*
 * Makes sure the IIS web service (W3SVC) is running, starting it when it is not, through the
 * status and start helpers of BaseWindowsServicePrerequisiteStep. The step ends Invalid with an
 * event-log hint when the state cannot be read or the start fails.
 */
using System.Collections.Generic;
using System.ServiceProcess;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    public class IisPrerequisiteStep : BaseWindowsServicePrerequisiteStep
    {
        private string ServiceName { get { return "W3SVC"; } }
        private string FriendlyServiceName { get { return "Internet Information Services (IIS)"; } }

        public override string Name
        {
            get { return FriendlyServiceName + " validation."; }
        }

        public override IEnumerable<string> Dependencies
        {
            get { return new List<string> { FriendlyServiceName + " is required to be started" }; }
        }

        protected override PrerequisiteStepStatus OnValidate()
        {
            InstructionList.Clear();

            var serviceStatus = GetServiceStatus(ServiceName);
            // A null status means the state could not be read. The step does not try a start here;
            // it reports Invalid at once.
            if (serviceStatus == null)
            {
                InstructionList.Add("Failed to verify if " + FriendlyServiceName + " is started. " + System.Environment.NewLine + "Check event log for more information.");
                return PrerequisiteStepStatus.Invalid;
            }

            // Any state other than Running, such as Stopped or Paused, leads to a start attempt
            // below. A successful start counts as Valid and adds no instruction.
            if (serviceStatus == ServiceControllerStatus.Running) { return PrerequisiteStepStatus.Valid; }

            if (!StartService(ServiceName))
            {
                InstructionList.Add("Failed to start " + FriendlyServiceName + ". " + System.Environment.NewLine + "Check event log for more information.");
                return PrerequisiteStepStatus.Invalid;
            }
            return PrerequisiteStepStatus.Valid;
        }
    }
}

/*
 * Passes when any installed application's display name contains one of the listed product names,
 * compared case-sensitively as substrings, so "Micro Focus COBOL Server 7.0" matches. Otherwise it
 * asks for the COBOL Server to be installed.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    /// <summary>Checks that a COBOL runtime (Micro Focus) is installed for the eSocial server.</summary>
    public class CobolRuntimePrerequisiteStep : BasePrerequisiteStep
    {
        /// <summary>
        /// A name containing any entry is enough; versions are not checked.
        /// </summary>
        private static readonly string[] CobolRuntimeNames = { "Micro Focus COBOL Server", "Micro Focus Visual COBOL", "Micro Focus Server" };

        public override string Name => "COBOL runtime validation.";

        public override IEnumerable<string> Dependencies => new List<string> { "A COBOL runtime is required to be installed" };

        protected override PrerequisiteStepStatus OnValidate()
        {
            InstructionList.Clear();

            if (InstalledApplications.Any(application => CobolRuntimeNames.Any(application.Contains)))
            {
                return PrerequisiteStepStatus.Valid;
            }

            InstructionList.Add("You have not installed a COBOL runtime." + System.Environment.NewLine + "Please install Micro Focus COBOL Server.");
            return PrerequisiteStepStatus.Invalid;
        }
    }
}

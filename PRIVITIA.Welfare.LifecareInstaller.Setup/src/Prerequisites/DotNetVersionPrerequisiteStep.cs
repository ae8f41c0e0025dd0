/*
 * Reads the .NET Framework 4 release number from the registry and passes when it reaches a fixed
 * minimum. Otherwise it adds one install instruction and returns Invalid.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Common.OS;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    public class DotNetVersionPrerequisiteStep : BasePrerequisiteStep
    {
        public override string Name
        {
            get { return "Microsoft .Net Framework 4.8.0 validation."; }
        }

        public override IEnumerable<string> Dependencies
        {
            get { return new List<string> { "Microsoft .Net Framework 4.8.0 is required to be installed" }; }
        }

        protected override PrerequisiteStepStatus OnValidate()
        {
            // Cleared so that only this run's instruction is kept.
            InstructionList.Clear();

            if (HasVersionDotNet48())
            {
                return PrerequisiteStepStatus.Valid;
            }

            InstructionList.Add("You have a Microsoft .Net Framework version that is not supported." + Environment.NewLine + "Please install Microsoft .Net Framework 4.8.0 or newer.");
            return PrerequisiteStepStatus.Invalid;
        }

        private static bool HasVersionDotNet48()
        {
            return HasMinRelease(528040);
        }

        /// <summary>
        /// Reads the "Release" value under the NDP v4 Full key as a string through the project's
        /// Registry wrapper. A missing value and text that is not an integer both count as not
        /// installed, so the step fails rather than throwing. Otherwise it passes when the number
        /// is at least the given release.
        /// </summary>
        private static bool HasMinRelease(int release)
        {
            var reg = new global::PRIVITIA.Welfare.LifecareInstaller.Common.OS.Registry();
            if (!reg.TryReadString(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\", "Release", out var versionString))
            {
                return false;
            }

            if (!int.TryParse(versionString, out var versionRelease))
            {
                return false;
            }

            return versionRelease >= release;
        }
    }
}

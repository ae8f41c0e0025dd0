/*
 * Reads the Windows build number from the registry and compares it with the minimum build of the
 * allowed release: 14393 when Windows Server 2016 is allowed, else 17763.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    /// <summary>
    /// Checks the Windows Server version: 2019 (build 17763) or newer, 2016 (build 14393) only where allowed.
    /// </summary>
    public class WindowsVersionPrerequisiteStep : BasePrerequisiteStep
    {
        private const int Windows2016Build = 14393;
        private const int Windows2019Build = 17763;

        private readonly bool _allowWindows2016;

        public WindowsVersionPrerequisiteStep(bool allowWindows2016)
        {
            _allowWindows2016 = allowWindows2016;
        }

        public override string Name => "Windows version validation.";

        public override IEnumerable<string> Dependencies => new List<string> { (_allowWindows2016 ? "Windows Server 2016" : "Windows Server 2019") + " or newer is required" };

        protected override PrerequisiteStepStatus OnValidate()
        {
            InstructionList.Clear();

            // Environment.OSVersion reports Windows 8 (6.2) to a .NET Framework program without a
            // compatibility manifest, so the build is read where Windows keeps it.
            var registry = new global::PRIVITIA.Welfare.LifecareInstaller.Common.OS.Registry();
            // A build that cannot be read or parsed as a number fails the step with the Windows
            // Server message.
            if (!registry.TryReadString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\", "CurrentBuildNumber", out var buildString)
                || !int.TryParse(buildString, out var build))
            {
                InstructionList.Add("Lifecare must be installed on Windows Server.");
                return PrerequisiteStepStatus.Invalid;
            }

            // Build 14393 passes only with allowWindows2016, while build 17763 or any higher build
            // passes either way.
            if (build >= (_allowWindows2016 ? Windows2016Build : Windows2019Build))
            {
                return PrerequisiteStepStatus.Valid;
            }

            // The message names the same release the Dependencies text requires.
            InstructionList.Add($"Windows build {build} is not supported." + Environment.NewLine + "Please install on " + (_allowWindows2016 ? "Windows Server 2016" : "Windows Server 2019") + " or newer.");
            return PrerequisiteStepStatus.Invalid;
        }
    }
}

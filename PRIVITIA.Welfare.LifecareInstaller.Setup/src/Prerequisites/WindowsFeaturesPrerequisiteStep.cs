/*
 * Queries WMI for the optional features whose InstallState is 1 (enabled). It reports, in one
 * instruction, each required IIS, WCF and ASP.NET feature missing from that set; the step is valid
 * only when none is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    /// <summary>Checks that the Windows features the web and application servers need are enabled (WMI Win32_OptionalFeature).</summary>
    public class WindowsFeaturesPrerequisiteStep : BasePrerequisiteStep
    {
        private static readonly string[] RequiredFeatures =
        {
            "IIS-WebServerRole", "IIS-WebServer", "IIS-ASPNET45", "IIS-NetFxExtensibility45", "IIS-ISAPIExtensions",
            "IIS-ISAPIFilter", "IIS-WindowsAuthentication", "IIS-ManagementConsole", "WCF-HTTP-Activation45", "NetFx4Extended-ASPNET45"
        };

        public override string Name => "Windows features validation.";

        public override IEnumerable<string> Dependencies => RequiredFeatures.Select(f => f + " is required to be enabled");

        protected override PrerequisiteStepStatus OnValidate()
        {
            InstructionList.Clear();

            // Names are compared case-insensitively, so a feature WMI reports as iis-webserver
            // still satisfies IIS-WebServer.
            var enabled = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            using (var searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_OptionalFeature WHERE InstallState = 1"))
            {
                foreach (var feature in searcher.Get())
                {
                    enabled.Add((string)feature["Name"]);
                }
            }

            // Missing features keep the order of RequiredFeatures, which is the order they are
            // listed to the user.
            var missing = RequiredFeatures.Where(f => !enabled.Contains(f)).ToList();
            if (!missing.Any())
            {
                return PrerequisiteStepStatus.Valid;
            }

            InstructionList.Add("The following Windows features are not enabled:" + Environment.NewLine + string.Join(Environment.NewLine, missing));
            return PrerequisiteStepStatus.Invalid;
        }
    }
}

/*
 * Uses the installed-applications list to decide whether an accepted preinstall package is
 * present. The instructions tell apart a different preinstall version from none at all, and both
 * failures return Invalid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using Microsoft.Win32;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    public class PreInstallPrerequisiteStep : BasePrerequisiteStep
    {
        public override string Name => "Procapita Preinstall validation.";
        public override IEnumerable<string> Dependencies => new List<string> { $"{string.Join(" or ", _preInstallNames)} is required to be installed" };

        private readonly string[] _preInstallNames = { "Preinstall94", "Preinstall 9.4.0" };

        protected override PrerequisiteStepStatus OnValidate()
        {
            InstructionList.Clear();

            // Accepted names are checked first because the broader pattern below would also match
            // them. Contains is case-sensitive, so a differently cased entry falls through to the
            // unsupported branch.
            if (InstalledApplications.Any(key => _preInstallNames.Any(key.Contains)))
            {
                return PrerequisiteStepStatus.Valid;
            }

            if (InstalledApplications.Any(key => Regex.IsMatch(key, "^(Preinstall.*)$", RegexOptions.IgnoreCase)))
            {
                // Both failure messages point to the second accepted name.
                InstructionList.Add("You have a Procapita Preinstall version that is not supported." + Environment.NewLine + "Please install " + _preInstallNames[1] + ".");
                return PrerequisiteStepStatus.Invalid;
            }

            InstructionList.Add("You have not installed Procapita Preinstall." + Environment.NewLine + "Please install " + _preInstallNames[1] + ".");
            return PrerequisiteStepStatus.Invalid;
        }
    }
}

/*
 * Checks that .NET Core runtimes matching a configured version appear in both the plain and the
 * desktop runtime lists from the helper, then checks that the helper reports its IIS module as
 * present. The same version string drives the display text through FriendlyVersion and the
 * matching in HasSupportedDotNetCoreVersion. A two-part version accepts any patch of that
 * major.minor. A three-part version needs a patch at or above the given one within the same
 * major.minor. Each failure adds one instruction and returns the status given to the constructor,
 * so the caller chooses how severe a miss is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    public class DotNetCoreVersionPrerequisiteStep : BasePrerequisiteStep
    {
        /// <summary>
        /// Falls back to a new DotNetCoreRuntimeHelper in the constructor when none is passed, so a
        /// substitute can be injected for tests.
        /// </summary>
        private readonly IDotNetCoreRuntimeHelper _dotNetCoreRuntimeHelper;

        private string Version { get; set; }
        /// <summary>
        /// Returned from OnValidate on either failure. It also switches the instruction wording
        /// between "recommended" and "required" and decides how FriendlyVersion formats the
        /// version.
        /// </summary>
        private PrerequisiteStepStatus PrerequisiteStepStatusRetValue { get; set; }

        /// <summary>
        /// With a Warning status the version is shown in full; otherwise it is cut to major.minor,
        /// so "3.1.10" is shown as "3.1".
        /// </summary>
        private string FriendlyVersion
        {
            get
            {
                if (PrerequisiteStepStatusRetValue == PrerequisiteStepStatus.Warning)
                {
                    return Version;
                }

                var versionParts = Version.Split('.');
                var major = versionParts[0];
                var minor = versionParts[1];
                return major + "." + minor;
            }
        }
        public override string Name
        {
            get { return "Microsoft .Net Core " + FriendlyVersion + " validation."; }
        }

        public override IEnumerable<string> Dependencies
        {
            get { return new List<string> { "Microsoft .Net Core " + FriendlyVersion + " is required to be installed" }; }
        }

        public DotNetCoreVersionPrerequisiteStep(string version, PrerequisiteStepStatus prerequisiteStepStatusRetValue, IDotNetCoreRuntimeHelper dotNetCoreRuntimeHelper = null)
        {
            Version = version;
            _dotNetCoreRuntimeHelper = dotNetCoreRuntimeHelper ?? new DotNetCoreRuntimeHelper();
            PrerequisiteStepStatusRetValue = prerequisiteStepStatusRetValue;
        }

        protected override PrerequisiteStepStatus OnValidate()
        {
            // Cleared first so that repeated validation runs do not pile up instructions from
            // earlier runs.
            InstructionList.Clear();

            if (!HasSupportedDotNetCoreVersion())
            {
                var status = PrerequisiteStepStatusRetValue == PrerequisiteStepStatus.Warning ? "recommended" : "required";
                InstructionList.Add($"You don't have the hosting version of Microsoft .Net Core that is {status}.{Environment.NewLine}Please install hosting version of Microsoft .Net Core {Version} or newer.");
                return PrerequisiteStepStatusRetValue;
            }

            // Reached only after the version check passes, so at most one instruction is added per
            // run.
            if (!_dotNetCoreRuntimeHelper.HasDotNetCoreModule())
            {
                InstructionList.Add($"You don't have the required IIS module {_dotNetCoreRuntimeHelper.ModuleName}.{Environment.NewLine}Please reinstall hosting version of Microsoft .Net Core.");
                return PrerequisiteStepStatusRetValue;
            }

            return PrerequisiteStepStatus.Valid;
        }

        private bool HasSupportedDotNetCoreVersion()
        {
            var runtimeVersions = _dotNetCoreRuntimeHelper.GetRuntimeVersions(false);
            var desktopRuntimeVersions = _dotNetCoreRuntimeHelper.GetRuntimeVersions(true);

            // Both lists must contain something; if either is empty the step fails before Version
            // is parsed.
            if (!runtimeVersions.Any() || !desktopRuntimeVersions.Any())
            {
                return false;
            }

            var versionParts = Version.Split('.');
            var major = versionParts[0];
            var minor = versionParts[1];

            // For "3.1" the pattern is ^3\.1\.[0-9]+$, which matches "3.1.0" and "3.1.22" but not
            // "3.10.1" or "5.0.0". Each list needs at least one match.
            if (versionParts.Length == 2)
            {
                var regexPattern = $@"^{major}\.{minor}\.[0-9]+$";
                return runtimeVersions.Any(version => Regex.IsMatch(version, regexPattern)) &&
                       desktopRuntimeVersions.Any(version => Regex.IsMatch(version, regexPattern));
            }

            // With three or more parts, both lists must pass the patch comparison on their own.
            return FindGreaterOrSameVersion(runtimeVersions) && FindGreaterOrSameVersion(desktopRuntimeVersions);
        }
        
        /// <summary>
        /// Captures the third part of each installed version and compares it as an integer with the
        /// third part of Version (held in minorVersion). For Version "3.1.10", "3.1.9" fails
        /// because 9 &lt; 10, while "3.1.12" passes. Being numeric, the comparison ranks 9 below
        /// 10, unlike a string comparison. "5.0.0" does not fit the pattern, so a newer major never
        /// counts. The trailing $ rejects installed versions with four parts.
        /// </summary>
        private bool FindGreaterOrSameVersion(IEnumerable<string> versions)
        {
            var versionParts = Version.Split('.');
            var major = versionParts[0];
            var minor = versionParts[1];
            var minorVersion = versionParts[2];

            var regexPattern = $@"^{major}\.{minor}\.([0-9]+)$";
            foreach (var version in versions)
            {
                var match = Regex.Match(version, regexPattern);
                if (match.Success && Convert.ToInt32(match.Groups[1].Value) >= Convert.ToInt32(minorVersion))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

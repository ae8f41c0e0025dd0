/*
 * Checks that the Visual C++ runtimes this server needs appear in the installed-applications list.
 * GetRequirements decides from the context which architectures are required; both Dependencies and
 * OnValidate call it, so the listed dependencies match what is checked. GetStatus matches
 * installed entries by prefix against the accepted display names. When something is missing, one
 * instruction names the first accepted entry for each missing architecture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    public class VcRedistributablePrerequisiteStep : BasePrerequisiteStep
    {
        private readonly IInstallContext _installContext;

        /// <summary>
        /// Accepted display-name prefixes; the first entry of each list is the one named in
        /// dependencies and instructions.
        /// </summary>
        private List<string> VcRedistributableX86 = new List<string> { "Microsoft Visual C++ 2015-2019 Redistributable (x86)", "Microsoft Visual C++ 2015-2022 Redistributable (x86)", "Microsoft Visual C++ v14 Redistributable (x86)" };
        private List<string> VcRedistributableX64 = new List<string> { "Microsoft Visual C++ 2015-2019 Redistributable (x64)", "Microsoft Visual C++ 2015-2022 Redistributable (x64)", "Microsoft Visual C++ v14 Redistributable (x64)" };

        public override string Name => "Microsoft Visual C++ Redistributable validation.";
        public override IEnumerable<string> Dependencies
        {
            get
            {
                string x86 = VcRedistributableX86.First();
                string x64 = VcRedistributableX64.First();

                (bool requireX86, bool requireX64) = GetRequirements();

                // Recomputed on every read, so it follows the context's current parameters.
                var dependencies = new List<string>();

                if (requireX86)
                {
                    dependencies.Add($"{x86} is required to be installed");
                }

                if (requireX64)
                {
                    dependencies.Add($"{x64} is required to be installed");
                }

                return dependencies;
            }
        }

        public VcRedistributablePrerequisiteStep(IInstallContext installContext)
        {
            _installContext = installContext;
        }

        protected override PrerequisiteStepStatus OnValidate()
        {
            InstructionList.Clear();

            (bool requireX86, bool requireX64) = GetRequirements();

            return GetStatus(requireX86, requireX64);
        }

        /// <summary>
        /// x86 is always required. x64 is also required when there is no context, or when an
        /// Esocial or CluBrevService role runs with the WelfareEsocial or WelfareCertRelay
        /// subsystem.
        /// </summary>
        private (bool requireX86, bool requireX64) GetRequirements()
        {
            if (_installContext == null)
            {
                return (true, true);
            }

            if (InstallationParametersUtil.HasRoles(_installContext.InstallationParameters, ServerRole.EsocialServer) ||
                InstallationParametersUtil.HasRoles(_installContext.InstallationParameters, ServerRole.CluBrevService))
            {
                var subSysEsocial = InstallationParametersUtil.IsEnabled(_installContext.InstallationParameters, SubSystem.WelfareEsocial);
                var subSysCertRelay = InstallationParametersUtil.IsEnabled(_installContext.InstallationParameters, SubSystem.WelfareCertRelay);

                if (subSysEsocial || subSysCertRelay) return (true, true);
            }

            return (true, false);
        }

        private PrerequisiteStepStatus GetStatus(bool requireX86, bool requireX64)
        {
            // Prefix matching ignores case and lets entries with trailing version text still
            // count. An architecture that is not required is ignored even when it is not
            // installed.
            bool satisfyX86 = InstalledApplications.Any(installedApplication => VcRedistributableX86.Any(requiredApplication => installedApplication.StartsWith(requiredApplication, StringComparison.InvariantCultureIgnoreCase)));
            bool satisfyX64 = InstalledApplications.Any(installedApplication => VcRedistributableX64.Any(requiredApplication => installedApplication.StartsWith(requiredApplication, StringComparison.InvariantCultureIgnoreCase)));
            var missingApplications = new List<string>();

            if (requireX86 && !satisfyX86)
            {
                missingApplications.Add(VcRedistributableX86.First());
            }
            if (requireX64 && !satisfyX64)
            {
                missingApplications.Add(VcRedistributableX64.First());
            }

            if (!missingApplications.Any())
            {
                return PrerequisiteStepStatus.Valid;
            }

            string missingApplicationsString = GetFriendlyApplicationString(missingApplications);

            // Both branches return Invalid; they differ only in wording, depending on whether some
            // other Visual C++ Redistributable is already present.
            if (InstalledApplications.Any(key => Regex.IsMatch(key, @"^(Microsoft Visual C\+\+ .* Redistributable.*)$", RegexOptions.IgnoreCase)))
            {
                InstructionList.Add("You have not installed all required Microsoft Visual C++ Redistributable versions." + Environment.NewLine + "Please install " + missingApplicationsString + ".");
                return PrerequisiteStepStatus.Invalid;
            }
            InstructionList.Add("You have not installed Microsoft Visual C++ Redistributable." + Environment.NewLine + "Please install " + missingApplicationsString + ".");
            return PrerequisiteStepStatus.Invalid;
        }

        /// <summary>
        /// Joins the names with commas and turns the last separator into " and ". Two missing names
        /// become "A and B", and a single name is returned unchanged.
        /// </summary>
        private static string GetFriendlyApplicationString(List<string> applicationList)
        {
            return ReplaceLastOccurrence(string.Join(", ", applicationList), ", ", " and ");
        }

        /// <summary>
        /// Returns source unchanged when find is absent; otherwise removes the last match and
        /// inserts replace at the same index.
        /// </summary>
        private static string ReplaceLastOccurrence(string source, string find, string replace)
        {
            int place = source.LastIndexOf(find, StringComparison.InvariantCultureIgnoreCase);
            if (place == -1)
                return source;

            return source.Remove(place, find.Length).Insert(place, replace);
        }
    }
}

/*
 * Flags each domain whose parameters enable the EduCertActive subsystem together with any of
 * WelfareCertActive, WelfareEsocial or WelfareCertRelay. Each such domain adds its own instruction
 * and makes the result a Warning. The step never returns Invalid, and an empty domain list is
 * Valid.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    internal class SubSysCheckPrerequisiteStep : BasePrerequisiteStep
    {
        private readonly IInstallationParameters _installationParameters;

        public override string Name => "Sub system combination validation.";
        public override IEnumerable<string> Dependencies => new List<string> { "A combination of sub systems including both Welfare and Education is not allowed after w04 2024" };

        public SubSysCheckPrerequisiteStep(IInstallationParameters installationParameters)
        {
            _installationParameters = installationParameters;
        }

        protected override PrerequisiteStepStatus OnValidate()
        {
            PrerequisiteStepStatus result = PrerequisiteStepStatus.Valid;

            InstructionList.Clear();
            
            foreach (var domain in _installationParameters.DomainNames)
            {
                if (_installationParameters.IsEnabledDomain(domain, SubSystem.EduCertActive))
                {
                    // Any one of the three Welfare subsystems is enough to trigger the warning; a
                    // domain with only Education or only Welfare subsystems passes.
                    if (_installationParameters.IsEnabledDomain(domain, SubSystem.WelfareCertActive) || _installationParameters.IsEnabledDomain(domain, SubSystem.WelfareEsocial) || _installationParameters.IsEnabledDomain(domain, SubSystem.WelfareCertRelay))
                    {
                        InstructionList.Add($"{domain} has a combination of subsystems including both Welfare and Education which is not allowed after w04 2024.");
                        result = PrerequisiteStepStatus.Warning;
                    }
                }
            }
            return result;
        }

    }
}

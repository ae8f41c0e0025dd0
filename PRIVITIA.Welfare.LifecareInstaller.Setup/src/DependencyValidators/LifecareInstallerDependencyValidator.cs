/*
 * Runs only the base validator's common parameter checks on the requested domains and returns the
 * base's ParameterErrors.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.DependencyValidators
{
    public class LifecareInstallerDependencyValidator(InstallContext installContext)
        : DependencyValidator(installContext)
    {
        public override System.Collections.Generic.IEnumerable<ParameterItem> CheckParameters(
            IEnumerable<string> domains
        )
        {
            // Domains are passed on as given, with no copy to an array first.
            CheckParametersCommon(domains);

            return ParameterErrors;
        }
    }
}

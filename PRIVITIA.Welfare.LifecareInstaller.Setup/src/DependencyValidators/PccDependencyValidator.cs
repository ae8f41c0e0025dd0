/*
 * Runs the base validator's common parameter checks on the requested domains and returns
 * ParameterErrors; unlike the Kar and Kir validators, it does no database-config check.
 */
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.DependencyValidators
{
    public class PccDependencyValidator(InstallContext installContext)
        : DependencyValidator(installContext)
    {
        public override System.Collections.Generic.IEnumerable<ParameterItem> CheckParameters(
            IEnumerable<string> domains
        )
        {
            // Copied to an array before the common checks, though only one check follows here.
            var domainsArray = domains.ToArray();
            CheckParametersCommon(domainsArray);

            return ParameterErrors;
        }
    }
}

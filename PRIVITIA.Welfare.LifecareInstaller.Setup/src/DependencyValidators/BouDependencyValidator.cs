/*
 * Validates Bou parameters for the given domains by running the base class's shared checks and
 * then its database configuration check for SubSystem.Bou, returning the base ParameterErrors.
 */
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.DependencyValidators
{
    public class BouDependencyValidator : DependencyValidator
    {
        public BouDependencyValidator(InstallContext installContext) : base(installContext)
        {
        }

        public override System.Collections.Generic.IEnumerable<ParameterItem> CheckParameters(
            System.Collections.Generic.IEnumerable<string> domains)
        {
            // The domains are copied once so that both checks see the same sequence, even if the
            // caller passed a lazy query.
            string[] domainArray = domains.ToArray();
            CheckParametersCommon(domainArray);
            IsValidDatabaseConfig(domainArray, SubSystem.Bou);
            return ParameterErrors;
        }
    }
}

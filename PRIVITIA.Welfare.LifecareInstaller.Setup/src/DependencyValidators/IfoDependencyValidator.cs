/*
 * Checks Ifo parameters for the given domains by running the shared DependencyValidator checks and
 * then the database configuration check for SubSystem.Ifo, returning whatever the base class
 * collected in ParameterErrors.
 */
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.DependencyValidators
{
    public class IfoDependencyValidator : DependencyValidator
    {
        public IfoDependencyValidator(InstallContext installContext)
            : base(installContext)
        {
        }

        public override System.Collections.Generic.IEnumerable<ParameterItem> CheckParameters(
            System.Collections.Generic.IEnumerable<string> domains)
        {
            // Materialized once so that both checks enumerate the same domains.
            string[] domainArray = domains.ToArray();
            CheckParametersCommon(domainArray);
            IsValidDatabaseConfig(domainArray, SubSystem.Ifo);
            return ParameterErrors;
        }
    }
}

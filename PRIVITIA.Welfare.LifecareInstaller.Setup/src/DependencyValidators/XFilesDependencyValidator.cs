using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.DependencyValidators
{
    public class XFilesDependencyValidator(InstallContext installContext)
        : DependencyValidator(installContext)
    {
        public override System.Collections.Generic.IEnumerable<ParameterItem> CheckParameters(
            System.Collections.Generic.IEnumerable<string> domains
        )
        {
            var domainsArray = domains.ToArray();
            CheckParametersCommon(domainsArray);

            IsValidDatabaseConfig(domainsArray, Common.Installer.SubSystem.Gem);

            return ParameterErrors;
        }
    }
}

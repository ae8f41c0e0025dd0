/*
 * Writes "true" or "false" to Common.Features.Welfare in the system-domain configuration. The
 * value is false if any installation domain has the Education subsystem. The action is skipped on
 * agent servers.
 */
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    //Set Welfare BusinessUnit feature in Meta for the installed domains. 
    //This is done to show/hide new Welfare gui features in TSS
    public class BusinessUnitFeatureAction : BaseAction, IAction
    {
        public BusinessUnitFeatureAction(IInstallContext installContext) : base(installContext)
        {
        }
        protected override void Run()
        {
            var showWelfare = true;
            // A single Education domain is enough to turn the value false, and an empty domain
            // list leaves it true.
            foreach (var domain in InstallationParameters.DomainNames)
            {
                if (InstallationParametersUtil.GetSubSystems(InstallationParameters, domain).Any(subSystem => subSystem == SubSystem.Education))
                {
                    showWelfare = false;
                }
            }
            var configurationWriter = InstallContext.ConfigurationManager.GetWriter(PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.SystemDomainId);
            // The value goes under key "*-*" with Enabled state as lowercase "true" or "false",
            // and it is persisted only by the Flush call that follows.
            configurationWriter.AddValue("*-*", Welfare.Common.Contracts.MetaService.V1.State.Enabled, "Common.Features.Welfare", showWelfare.ToString().ToLowerInvariant());
            configurationWriter.Flush();
        }
        public string Description => "Setting Welfare feature";
        public bool ShouldBeAdded() => !InstallationParameters.HasRoles(ServerRole.Agent);
    }
}

/*
 * Saves load-balancer header settings for the web runtime contexts as system-level meta values.
 * The values follow from the installation's load balancer type and the server's web roles, and
 * reach MetaConfigurationActionBase through the overridden properties below.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class WebMetaConfigurationAction : MetaConfigurationActionBase, IAction
    {
        public string Description => "Saving web server configuration";

        public WebMetaConfigurationAction(IInstallContext installContext)
            : base(installContext, "web server configuration")
        {
        }

        /// <summary>
        /// Declares the wildcard key that both system values below fall under, one for Intranet and
        /// one for Public.
        /// </summary>
        protected override string MetaKeys => "AddMetaKey|Common.Web.RuntimeContext.*.UseLoadBalancerHeaders|Bool|Trusted|Global|1";
        /// <summary>
        /// No per-domain values are supplied.
        /// </summary>
        protected override Dictionary<string, IEnumerable<KeyValuePair<string, string>>> DomainMetaValues => null;

        protected override IEnumerable<KeyValuePair<string, string>> SystemMetaValues
        {
            get
            {
                // Both entries share this one flag, which is true only for the AFE load balancer
                // type and is written as the string "True" or "False". A server with only the
                // OutsideWeb role and AFE yields a single pair, Public.UseLoadBalancerHeaders =
                // "True". With neither role the list is empty.
                var useLoadBalancerHeaders = InstallationParametersUtil.GetLoadBalancerType(InstallationParameters) == LoadBalancerType.AFE;
                var list = new List<KeyValuePair<string, string>>();
                if (InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.IntranetWeb))
                    list.Add(new KeyValuePair<string,string>("Common.Web.RuntimeContext.Intranet.UseLoadBalancerHeaders", useLoadBalancerHeaders?"True":"False"));
                if (InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.OutsideWeb))
                    list.Add(new KeyValuePair<string, string>("Common.Web.RuntimeContext.Public.UseLoadBalancerHeaders", useLoadBalancerHeaders ? "True" : "False"));
                return list;
            }
        }
    }
}

using System;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V1; // State and ConfigurationValueType of IConfigurationWriter
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class PublicLocalhostAction : BaseAction, IAction
    {
        public string Description
        {
            get { return "Adding localhost mappings"; }
        }

        public PublicLocalhostAction(InstallContext installContext)
            : base(installContext)
        {
        }

        public bool ShouldBeAdded()
        {
            return true;
        }

        protected override void Run()
        {
            try
            {
                AddPublicLocalhost();
            }
            catch (Exception ex)
            {
                throw new ActionException("Failed to add localhost mappings.", ex);
            }
        }

        private void AddPublicLocalhost()
        {
            var hostname = EnvironmentUtil.Hostname;
            // Only the key uses the SafeKey form; the value below keeps the raw host name.
            var server = ConfigurationItem.SafeKey(hostname);

            var key = "Public.Localhost." + server;
            // The thumbprint is read for this server through GetHostValueWithGlobalFallback and
            // only feeds the protocol choice.
            var thumbprint = InstallationParametersUtil.GetHostValueWithGlobalFallback(
                InstallationParameters, InstallationParametersUtil.GetThisServer(InstallationParameters),
                "CertificateThumbprintForServices");

            var value = string.Concat(InstallationParametersUtil.GetWebProtocol(LoadBalancerType.None, thumbprint), "://", hostname);

            var configurationWriter = InstallContext.ConfigurationManager.GetWriter(InstallContext.ConfigurationManager.SystemDomain.DomainId);

            Log.TraceMsg(Common.Log.LogEventType.Information, "Adding key: " + key + " Value: " + value);
            // Written with scope "*-*" and state Unapproved, then flushed as a single write.
            configurationWriter.AddValue("*-*", State.Unapproved, key, value);

            configurationWriter.Flush();
        }
    }
}

/*
 * Publishes RabbitMQ settings to the system domain on servers without the Web role. When the
 * configuration from the parameters passes IsValid, it writes host, TLS flag, detected version,
 * virtual host name, user and the encrypted password, and sets the System_RabbitMQ feature to
 * True. Otherwise only that feature flag is written, as False. Each branch ends with one Flush.
 */
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V1; // State and ConfigurationValueType of IConfigurationWriter
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class RabbitMqConfigurationAction : BaseAction, IAction
    {
        public string Description
        {
            get { return "Adding RabbitMQ configuration"; }
        }

        public RabbitMqConfigurationAction(IInstallContext installContext)
            : base(installContext)
        {
        }

        public bool ShouldBeAdded()
        {            
            // Web-role servers get no RabbitMQ configuration from this action.
            return !InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.Web);
        }

        protected override void Run()
        {
            var rabbitMqConfiguration = InstallationParameters.GetRabbitMqConfiguration();

            var systemDomainWriter = InstallContext.ConfigurationManager.GetWriter(PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.SystemDomainId);

            if (rabbitMqConfiguration.IsValid())
            {
                var titanCryptString = new TitanCryptString();
                // A null password is encrypted as an empty string; only the encrypted form's
                // ToString is stored.
                titanCryptString.Encrypt(rabbitMqConfiguration.WelfarePassword ?? string.Empty);

                systemDomainWriter.AddValue("*-*", State.Unapproved, "Common.Services.RabbitMQ.HostName", rabbitMqConfiguration.HostName);
                systemDomainWriter.AddValue("*-*", State.Unapproved, "Common.Services.RabbitMQ.UseTls", rabbitMqConfiguration.UseTls.ToString());
                // The version is stored only when RabbitMqConsole reports a verified connection;
                // otherwise the key is written empty.
                systemDomainWriter.AddValue("*-*", State.Unapproved, "Common.Services.RabbitMQ.Version", RabbitMqConsole.ConnectionVerified ? RabbitMqConsole.Version : string.Empty);

                systemDomainWriter.AddValue("*-*", State.Unapproved, "Common.Services.RabbitMQ.VirtualHost.Welfare.Name", rabbitMqConfiguration.WelfareVirtualHostName);
                systemDomainWriter.AddValue("*-*", State.Unapproved, "Common.Services.RabbitMQ.VirtualHost.Welfare.UserName", rabbitMqConfiguration.WelfareUserName);
                systemDomainWriter.AddValue("*-*", State.Unapproved, "Common.Services.RabbitMQ.VirtualHost.Welfare.Password", titanCryptString.ToString());

                // bool.ToString stores "True" or "False".
                systemDomainWriter.AddValue("*-*", State.Unapproved, "Common.Features.System_RabbitMQ", true.ToString());

                systemDomainWriter.Flush();
                // Returning here keeps the False feature flag below from also being written.
                return;
            }

            systemDomainWriter.AddValue("*-*", State.Unapproved, "Common.Features.System_RabbitMQ", false.ToString());

            systemDomainWriter.Flush();
        }
    }
}

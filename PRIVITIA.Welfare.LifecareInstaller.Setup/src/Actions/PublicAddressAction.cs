/*
 * Writes the public addresses configured for one subsystem into configuration as
 * "Public.Address.<name>" keys. On servers without the Web role, the values go only to the system
 * domain. On web servers, Run first makes sure every key exists in the system domain, holding an
 * empty value, and then writes the real values into each domain's meta domain. Every write uses
 * scope "*-*" and state Unapproved. Any failure surfaces as an ActionException wrapping the cause.
 */
using System;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V1; // State and ConfigurationValueType of IConfigurationWriter
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class PublicAddressAction : BaseAction, IAction
    {
        private readonly SubSystem _system;

        public string Description
        {
            get { return "Adding public addresses"; }
        }

        public PublicAddressAction(InstallContext installContext, SubSystem system)
            :base(installContext)
        {
            _system = system;
        }

        public bool ShouldBeAdded()
        {
            return true;
        }

        protected override void Run()
        {
            try
            {
                // Non-web servers return here and never touch per-domain configuration.
                if (!InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.Web))
                {
                    AddPublicAddresses(InstallContext.ConfigurationManager.SystemDomain.DomainId);
                    return;
                }

                // Runs before the domain loop so the system domain holds a placeholder for each
                // address that the domains then fill with real values.
                InitializePublicAddresses();

                foreach (var domain in InstallationParameters.DomainNames)
                {
                    AddPublicAddresses(InstallationParametersUtil.GetMetaDomain(InstallationParameters, domain));
                }
            }
            catch (Exception ex)
            {
                throw new ActionException("Failed to add public addresses.", ex);
            }
        }

        private void InitializePublicAddresses() {

            Log.TraceMsg(Common.Log.LogEventType.Information, "Initializing public addresses");

            var addresses = InstallationParameters.GetPublicAddresses(_system).ToArray();
            // No configured addresses means no reads, writes or Flush.
            if (addresses.Length == 0)
            {
                return;
            }

            var addressesAdded = false;
            var configurationReader = InstallContext.ConfigurationManager.GetReader(InstallContext.ConfigurationManager.SystemDomain.DomainId);
            var configurationWriter = InstallContext.ConfigurationManager.GetWriter(InstallContext.ConfigurationManager.SystemDomain.DomainId);

            foreach (var publicAddress in addresses)
            {
                var address = publicAddress.Key;

                var key = "Public.Address." + address;
                string currentValue;
                // An existing key keeps its current value; only a missing key gets an empty
                // placeholder.
                if (!configurationReader.TryGetString(key, out currentValue))
                {
                    configurationWriter.AddValue("*-*", State.Unapproved, key, string.Empty);
                    addressesAdded = true;
                }
            }

            // Flush is skipped when every key already existed, so an unchanged store is not
            // written.
            if (addressesAdded)
            {
                configurationWriter.Flush(); 
            }
        }

        private void AddPublicAddresses(string metaDomain)
        {
            var addresses = InstallationParameters.GetPublicAddresses(_system).ToArray();
            if (addresses.Length == 0)
            {
                return;
            }

            // Unlike the initialising pass, values here are written whether or not the key already
            // exists.
            var configurationWriter = InstallContext.ConfigurationManager.GetWriter(metaDomain);

            foreach (var publicAddress in addresses)
            {
                var address = publicAddress.Key;
                var value = publicAddress.Value;

                var key = "Public.Address." + address;

                Log.TraceMsg(Common.Log.LogEventType.Information, "Adding key: " + key + " Value: " + value);
                configurationWriter.AddValue("*-*", State.Unapproved, key, value);
            }

            configurationWriter.Flush();
        }
    }
}

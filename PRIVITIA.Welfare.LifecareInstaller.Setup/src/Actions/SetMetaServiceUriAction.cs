/*
 * Sets the configuration manager's meta service address from the installation parameters. It does
 * this only while the manager is not yet initialized.
 */
using System;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>Points the configuration manager at the meta service the parameters name, once it is installed.</summary>
    public class SetMetaServiceUriAction : BaseAction, IAction
    {
        public SetMetaServiceUriAction(IInstallContext installContext) : base(installContext)
        {
        }

        public string Description => "Setting meta service address";

        public bool ShouldBeAdded() => true;

        protected override void Run()
        {
            var metaServiceUri = InstallationParameters.MetaServiceUri();
            // Returns if no address is given or the manager is already initialized, which leaves
            // an initialized manager as it is.
            if (string.IsNullOrEmpty(metaServiceUri) || ConfigurationManager.IsInitialized)
            {
                return;
            }

            Log.TraceMsg(LogEventType.Information, "Using meta service {0}", metaServiceUri);
            // new Uri throws for a malformed address, which fails the action.
            ConfigurationManager.MetaServiceUri = new Uri(metaServiceUri);
        }
    }
}

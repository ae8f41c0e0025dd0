using System.ComponentModel;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;


namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /* The Lifecare Agent gets a copy of the configuration so it can be reused next time it via the cloud is asked to do an upgrade */
    public class UpdateSharedConfigurationAction : BaseAction, IAction
    {
        public string Description
        {
            get
            {
                return "Updating shared configuration";
            }
        }

        public UpdateSharedConfigurationAction(IInstallContext installContext) : base(installContext)
        {
        }

        public bool ShouldBeAdded()
        {
            return true;
        }

        protected override void Run()
        {
            InstallationParametersMeta installationParameters =
                new InstallationParametersMeta(null, null, null);
            // step through all properties in InstallationParameters and save them to the metaclass
            InstallationParametersUtil.CopyTo(InstallationParameters, installationParameters);
            installationParameters.Save(null);
        }
    }
}

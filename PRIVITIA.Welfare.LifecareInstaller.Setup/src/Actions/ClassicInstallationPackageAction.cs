/*
 * Records the classic package's name and version against this server in the installation
 * repository. The action is added only when a classic package artifact is present.
 */
using System.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using WE.Deploy.DAL;
using WE.Deploy.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class ClassicInstallationPackageAction : BaseAction, IAction
    {
        private readonly InstallationRepository _installationRepository;

        public ClassicInstallationPackageAction(IInstallContext installContext)
            : base(installContext)
        {
            _installationRepository = new InstallationRepository(installContext.ConfigurationManager);
        }

        protected override void Run()
        {
            // The name is the artifact id without its extension, for example "Classic.zip" becomes
            // "Classic".
            var appName = Path.GetFileNameWithoutExtension(InstallContext.ClassicPackageArtifact.Id);
            var version = InstallContext.ClassicPackageArtifact.GetVersion();

            // Stored as an IisAppType.Classic package for the host that GetThisServer returns.
            _installationRepository.AddPackage(appName, IisAppType.Classic, version, InstallationParametersUtil.GetThisServer(InstallContext.InstallationParameters));
        }

        public string Description => "Save installation package version";

        public bool ShouldBeAdded()
        {
            return InstallContext.ClassicPackageArtifact != null;
        }
    }
}

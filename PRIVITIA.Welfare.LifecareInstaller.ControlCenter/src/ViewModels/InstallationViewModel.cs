/*
 * Fills the Installation list page each time it is shown. Four entries are always present; three
 * more are added only when the installation parameters include the Appserver role, checked anew on
 * every show.
 */
using System.Diagnostics.CodeAnalysis;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// ViewModel listing the pages that install or update parts of the system.
    /// </summary>
    public class InstallationViewModel : ListViewModelBase
    {
        public override string Name { get { return "Installation"; } }

        public InstallationViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Objects in a list are disposed in the parent object.")]
        protected override void OnUpdateCategories()
        {
            // The Update, Package and CertificateInstaller pages are created here as view models;
            // CurrentPackages is opened by name through ApplicationViewModel.
            AddListItem(new NavigationItem(ResourceHandler, new UpdateViewModel(ApplicationViewModel), NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, new PackageViewModel(ApplicationViewModel), NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, "CurrentPackages", NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, new CertificateInstallerViewModel(ApplicationViewModel), NavigationType.Regular));
            // On a server without the Appserver role, the movable IIS application, operational WS
            // install and RabbitMQ entries are left out.
            if (InstallationParametersUtil.HasAnyOfRoles(InstallationParameters, ServerRole.Appserver))
            {
                AddListItem(new NavigationItem(ResourceHandler, "MovableIisApplications", NavigationType.Regular));
                AddListItem(new NavigationItem(ResourceHandler, "RunOperationalWSInstall", NavigationType.Regular));
                AddListItem(new NavigationItem(ResourceHandler, "RabbitMqInstaller", NavigationType.Regular));
            }
        }
    }
}

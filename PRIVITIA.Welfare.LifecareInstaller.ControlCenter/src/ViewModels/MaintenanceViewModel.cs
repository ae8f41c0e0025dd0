/*
 * Fills the Maintenance list page each time it is shown; every entry is opened by page name, and
 * the role check runs anew on each show.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// ViewModel listing the maintenance and diagnosis pages.
    /// </summary>
    public class MaintenanceViewModel : ListViewModelBase
    {
        public override string Name { get { return "Maintenance"; } }

        public MaintenanceViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
        }

        protected override void OnUpdateCategories()
        {
            AddListItem(new NavigationItem(ResourceHandler, "ExclusiveMode", NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, "DiagnoseEndpoints", NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, "MessageGatewayTest", NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, "WebSiteDirectoryPermissions", NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, "CertificateForSAMLconfigChange", NavigationType.Regular));
            // AddMissingTssWorkstations is listed only when the installation parameters include
            // the Appserver role; the other five entries appear on any server.
            if (InstallationParametersUtil.HasAnyOfRoles(InstallationParameters, ServerRole.Appserver))
            {
                AddListItem(new NavigationItem(ResourceHandler, "AddMissingTssWorkstations", NavigationType.Regular));
            }
        }
    }
}

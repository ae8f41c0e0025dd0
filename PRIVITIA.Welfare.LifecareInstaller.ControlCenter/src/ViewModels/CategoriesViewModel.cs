/*
 * Fills the start page's category list with regular navigation items, added in this order:
 * Database, only when the installation parameters include the Appserver role, then Configuration,
 * Installation, Maintenance and Logs.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// The first page after login: the categories of the Control Center.
    /// </summary>
    public class CategoriesViewModel : ListViewModelBase
    {
        public override string Name { get { return "Categories"; } }

        public CategoriesViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
        }

        protected override void OnUpdateCategories()
        {
            // Without the Appserver role the list has no Database entry and begins with
            // Configuration.
            if (InstallationParametersUtil.HasAnyOfRoles(InstallationParameters, ServerRole.Appserver))
            {
                AddListItem(new NavigationItem(ResourceHandler, "Database", NavigationType.Regular));
            }
            AddListItem(new NavigationItem(ResourceHandler, "Configuration", NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, "Installation", NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, "Maintenance", NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, "Logs", NavigationType.Regular));
        }
    }
}

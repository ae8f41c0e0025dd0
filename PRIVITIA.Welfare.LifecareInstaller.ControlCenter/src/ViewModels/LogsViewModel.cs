/*
 * Fills the Logs list page each time it is shown with three entries, all opened by page name
 * rather than by a view model created here.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// ViewModel listing the log pages.
    /// </summary>
    public class LogsViewModel : ListViewModelBase
    {
        public override string Name { get { return "Logs"; } }

        public LogsViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
        }

        protected override void OnUpdateCategories()
        {
            // Each name also keys the entry's resource title and, with Description appended, its
            // description.
            AddListItem(new NavigationItem(ResourceHandler, "BrowseSysLog", NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, "BrowseAuditLog", NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, "ExportLogs", NavigationType.Regular));
        }
    }
}

/*
 * Builds the Database list page: each time the page is shown, ListViewModelBase clears the list
 * and calls OnUpdateCategories, which adds four entries in a fixed order.
 */
using System.Diagnostics.CodeAnalysis;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// ViewModel listing the domain and meta data pages.
    /// </summary>
    public class DatabaseViewModel : ListViewModelBase
    {
        public override string Name { get { return "Database"; } }

        public DatabaseViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Objects in a list are disposed in the parent object.")]
        protected override void OnUpdateCategories()
        {
            // The first three entries carry a fresh page view model, which
            // ListViewModelBase.OnShow disposes if it is disposable; the fourth is opened by its
            // name only.
            AddListItem(new NavigationItem(ResourceHandler, new CreateDomainViewModel(ApplicationViewModel), NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, new AddOnConfigurationViewModel(ApplicationViewModel), NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, new MetaServiceViewModel(ApplicationViewModel), NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, "MetaServiceExport", NavigationType.Regular));
        }
    }
}

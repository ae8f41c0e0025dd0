using System.Collections.ObjectModel;
using System.Windows.Input;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    public enum NavigationType
    {
        Regular
    }

    /// <summary>
    /// An entry of a list page: its title and description come from the resources by the page's name;
    /// choosing it opens the page, found by name or given as a view model.
    /// </summary>
    public class NavigationItem
    {
        public NavigationItem(IResourceHandler resourceHandler, string pageName, NavigationType type)
        {
            PageName = pageName;
            Type = type;
            Title = resourceHandler.GetString(pageName);
            Description = resourceHandler.GetString(pageName + "Description");
        }

        public NavigationItem(IResourceHandler resourceHandler, IPageViewModel page, NavigationType type, string title = null)
            : this(resourceHandler, page.Name, type)
        {
            Page = page;
            Title = title ?? Title;
        }

        public string PageName { get; }
        public IPageViewModel Page { get; }
        public NavigationType Type { get; }
        public string Title { get; }
        public string Description { get; }
    }

    /// <summary>
    /// A page listing other pages: the list is built anew by OnUpdateCategories each time the page is shown.
    /// </summary>
    public abstract class ListViewModelBase : LccPageViewModelBase
    {
        protected ListViewModelBase(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            ListItems = new ObservableCollection<NavigationItem>();
        }

        public ObservableCollection<NavigationItem> ListItems { get; }

        public ICommand NavigateCommand => CreateCommand(p =>
        {
            var item = (NavigationItem)p;
            if (item.Page != null)
            {
                ChangeViewModel(item.Page);
            }
            else
            {
                ChangeViewModel(item.PageName);
            }
        }, p => p is NavigationItem);

        /// <summary>
        /// The pages the old list created are disposed before the list is built again.
        /// </summary>
        public override void OnShow()
        {
            foreach (var item in ListItems)
            {
                (item.Page as System.IDisposable)?.Dispose();
            }
            ListItems.Clear();
            OnUpdateCategories();
        }

        protected abstract void OnUpdateCategories();

        protected void AddListItem(NavigationItem item)
        {
            ListItems.Add(item);
        }
    }
}

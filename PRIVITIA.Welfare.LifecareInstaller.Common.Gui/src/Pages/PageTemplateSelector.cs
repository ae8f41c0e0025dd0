/*
 * Shows a page: picks the view of an IPageViewModel from the resources by the page's name, the
 * DataTemplate keyed "<Name>Page" (e.g. "ExclusiveModePage"), for the content that shows the current page.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Pages
{
    public class PageTemplateSelector : DataTemplateSelector
    {
        private IResourceHandler _resourceHandler;

        public PageTemplateSelector()
        {
        }

        public PageTemplateSelector(IResourceHandler resourceHandler)
        {
            _resourceHandler = resourceHandler;
        }

        private IResourceHandler ResourceHandler => _resourceHandler ?? (_resourceHandler = new ResourceHandler());

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is IPageViewModel page)
            {
                return ResourceHandler.GetDataTemplate(page.Name + "Page") ?? base.SelectTemplate(item, container);
            }
            return base.SelectTemplate(item, container);
        }
    }
}

/*
 * Carries a binding's value (typically the page's view model) as a resource, so that elements outside
 * the visual tree, such as DataGrid columns and context menus, can bind to it through {StaticResource}.
 */
using System.Windows;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.MVVM
{
    public class BindingProxy : Freezable
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
            nameof(Data), typeof(object), typeof(BindingProxy));

        public object Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }
    }
}

/*
 * WPF user control that loads its XAML layout. Whenever its DataContext becomes a
 * MovableIisApplicationsViewModel, it hands the XAML-named IisApplicationsGrid to that view model;
 * any other context is ignored.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Views
{
    public partial class MovableIisApplicationsView : UserControl
    {
        public MovableIisApplicationsView()
        {
            InitializeComponent();
            // the page works on the control itself
            DataContextChanged += (s, e) => (DataContext as MovableIisApplicationsViewModel)?.RegisterIisApplicationsGrid(IisApplicationsGrid);
        }
    }
}

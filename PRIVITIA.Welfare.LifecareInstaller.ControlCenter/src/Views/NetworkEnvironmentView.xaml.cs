/*
 * WPF user control that loads its XAML layout. Whenever its DataContext becomes a
 * NetworkEnvironmentViewModel, it hands the XAML-named EnvironmentsGrid to that view model; any
 * other context is ignored.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Views
{
    public partial class NetworkEnvironmentView : UserControl
    {
        public NetworkEnvironmentView()
        {
            InitializeComponent();
            // the page works on the control itself
            DataContextChanged += (s, e) => (DataContext as NetworkEnvironmentViewModel)?.RegisterEnvironmentsGrid(EnvironmentsGrid);
        }
    }
}

/*
 * WPF user control code-behind whose InitializeComponent loads the layout from its XAML.
 */
using System.Windows.Controls;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Views
{
    public partial class WebSiteDirectoryPermissionView : UserControl
    {
        public WebSiteDirectoryPermissionView()
        {
            InitializeComponent();
        }
    }
}

/*
 * WPF user control code-behind; InitializeComponent loads its layout from the XAML.
 */
using System.Windows.Controls;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Views
{
    public partial class AddOnSummaryView : UserControl
    {
        public AddOnSummaryView()
        {
            InitializeComponent();
        }
    }
}

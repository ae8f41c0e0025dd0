/*
 * WPF user control code-behind; InitializeComponent loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Views
{
    public partial class GemFlagsView : UserControl
    {
        public GemFlagsView()
        {
            InitializeComponent();
        }
    }
}

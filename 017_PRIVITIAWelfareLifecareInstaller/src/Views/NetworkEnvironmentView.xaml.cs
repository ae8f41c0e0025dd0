using System.Windows.Controls;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Views
{
    public partial class NetworkEnvironmentView : UserControl
    {
        public NetworkEnvironmentView()
        {
            InitializeComponent();
        }
    }
}

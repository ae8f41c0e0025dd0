using System.Windows.Controls;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Views
{
    public partial class MetaServiceView : UserControl
    {
        public MetaServiceView()
        {
            InitializeComponent();
        }
    }
}

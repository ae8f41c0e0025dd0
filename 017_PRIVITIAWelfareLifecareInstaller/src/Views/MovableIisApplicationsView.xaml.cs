using System.Windows.Controls;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Views
{
    public partial class MovableIisApplicationsView : UserControl
    {
        public MovableIisApplicationsView()
        {
            InitializeComponent();
        }
    }
}

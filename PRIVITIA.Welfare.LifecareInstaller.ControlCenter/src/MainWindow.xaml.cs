/*
 * The application's main window; its constructor only loads the XAML-defined content.
 */
using System.Windows;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}

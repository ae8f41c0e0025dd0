using System.Windows;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var mainWindow = new MainWindow { DataContext = new ApplicationViewModel(new InstallerRegistry(new Registry())) };
            mainWindow.Show();
        }
    }
}

using System.Windows;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter
{
    public partial class App : Application
    {
        private bool _sysLogUsed;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            SysLogBase.PreCreateLogItem += (sender, args) => _sysLogUsed = true;
            var mainWindow = new MainWindow { DataContext = new ApplicationViewModel(new InstallerRegistry(new Registry())) };
            mainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // 001's SysLog keeps the process alive with its dispatcher thread once anything was
            // logged (the login through 009's IdentityFactory does); StopLogging would start it otherwise.
            if (_sysLogUsed)
                SysLogBase.StopLogging();
            base.OnExit(e);
        }
    }
}

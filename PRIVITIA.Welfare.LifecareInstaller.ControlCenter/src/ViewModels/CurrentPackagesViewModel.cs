/*
 * Fills a bindable list with the package information the package gateway reports, on a background
 * task each time the page is shown. This page has no loading flag or wait cursor.
 */
using System;
using System.Threading.Tasks;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// Lists the packages installed now (the zip files in the IIS applications directory).
    /// </summary>
    public class CurrentPackagesViewModel : LccPageViewModelBase
    {
        public CurrentPackagesViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            Packages = new ConcurrentObservableCollection<PackageInformation>();
        }

        public override string Name => "CurrentPackages";

        public ConcurrentObservableCollection<PackageInformation> Packages { get; }

        public override void OnShow()
        {
            Task.Factory.StartNew(LoadPackages).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void LoadPackages()
        {
            CloseAllNotifications();
            // Cleared before the try, so after a failed load the list holds no packages from an
            // earlier showing.
            Packages.Clear();
            try
            {
                foreach (var package in ApplicationViewModel.GatewayFactory.GetPackageGateway().GetCurrentPackageInformations())
                {
                    Packages.Add(package);
                }
                // An empty result is not an error; it gives an information notification instead.
                if (Packages.Count == 0)
                {
                    AddNotification(NotificationType.Information, ResourceHandler.GetString("NoPackagesInstalled"));
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and reported, not rethrown, so the task ends normally.
                EventLog.WriteError(ex, "{0}", ex.Message);
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToLoadPackages"), false);
            }
        }
    }
}

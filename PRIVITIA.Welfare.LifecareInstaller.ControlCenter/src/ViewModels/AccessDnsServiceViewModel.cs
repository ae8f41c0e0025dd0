/*
 * Loads the DNS service entries for the page's MetaDomainId from the access DNS gateway into a
 * bindable list, on a background task. OnShow and RefreshCommand both start LoadDnsServices.
 * IsLoading is set around the load; it shows the wait cursor and disables the refresh command
 * until the load ends. A failed load is written to the event log and shown as an error
 * notification, and any entries added before the failure stay in the list.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// Shows the public addresses of the meta domain and the IdP hosts trusted for redirects.
    /// </summary>
    public class AccessDnsServiceViewModel : LccPageViewModelBase
    {
        private bool _isLoading;

        public AccessDnsServiceViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            DnsServices = new ConcurrentObservableCollection<AccessDnsService>();
        }

        public override string Name => "AccessDnsService";

        public ConcurrentObservableCollection<AccessDnsService> DnsServices { get; }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Reuses OnShow, and is disabled while a load is running.
        /// </summary>
        public ICommand RefreshCommand => CreateCommand(p => OnShow(), p => !IsLoading);

        public override void OnShow()
        {
            Task.Factory.StartNew(LoadDnsServices).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void LoadDnsServices()
        {
            // Earlier notifications are closed first, so the error from a previous load does not
            // stay on screen.
            CloseAllNotifications();
            IsLoading = true;
            try
            {
                DnsServices.Clear();
                foreach (var service in ApplicationViewModel.GatewayFactory.GetAccessDnsGatewayNoCache(MetaDomainId).ListDnsService())
                {
                    DnsServices.Add(service);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteError(ex, "{0}", ex.Message);
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToLoadAccessDnsService"), false);
            }
            finally
            {
                // Reset in finally, so the wait cursor and the disabled refresh command do not
                // outlast a failed load.
                IsLoading = false;
            }
        }
    }
}

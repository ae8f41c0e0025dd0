/*
 * Searches a domain's system log through a syslog gateway and lists the found entries newest
 * first. OnShow loads the domain list, picks a domain and loads that domain's search information,
 * which supplies the filter choices. Changing the domain reloads only that information. Each
 * gateway call goes through Run, a background task that closes notifications, sets IsLoading and
 * reports failures as an error notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using SysLogItem = PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models.SysLogItem;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// Searches the system log of a domain: by correlation id alone, or by time span, host, level, source and
    /// application; the choices of the filters come from the log service.
    /// </summary>
    public class BrowseSysLogViewModel : LccPageViewModelBase
    {
        /// <summary>
        /// The starting value of Count, which Search passes to the gateway with the other filters.
        /// </summary>
        private const int DefaultCount = 500;
        private bool _isLoading;
        private SysLogItem _selectedItem;

        public BrowseSysLogViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            LogItems = new ConcurrentObservableCollection<SysLogItem>();
            Domains = new ConcurrentObservableCollection<string>();
            To = DateTime.Now;
            // The default span is the hour before the page was constructed.
            From = To.AddHours(-1);
            Count = DefaultCount;
        }

        public override string Name => "BrowseSysLog";

        public ConcurrentObservableCollection<SysLogItem> LogItems { get; }
        public ConcurrentObservableCollection<string> Domains { get; }
        public SearchInformationResult SearchInformation { get; private set; }

        /// <summary>
        /// These filter properties raise no change notification themselves; code that sets Domain
        /// raises it by hand.
        /// </summary>
        public string Domain { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public string Host { get; set; }
        public string LogLevel { get; set; }
        public string Source { get; set; }
        public string ApplicationKey { get; set; }
        public string CorrelationId { get; set; }
        public int Count { get; set; }

        public SysLogItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged();
            }
        }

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

        public ICommand SearchCommand => CreateCommand(p => Run(Search), p => !IsLoading);

        /// <summary>
        /// Reloads only the search information for the domain now in Domain; the found entries stay
        /// as they are.
        /// </summary>
        public ICommand ChangeDomainCommand => CreateCommand(p => Run(LoadSearchInformation), p => !IsLoading);

        public override void OnShow()
        {
            Run(LoadDomains);
        }

        private void Run(Action action)
        {
            Task.Factory.StartNew(() =>
            {
                CloseAllNotifications();
                IsLoading = true;
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    EventLog.WriteError(ex, "{0}", ex.Message);
                    AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToReadSysLog"), false);
                }
                finally
                {
                    IsLoading = false;
                }
            }).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private Gateways.ISysLogGateway Gateway => ApplicationViewModel.GatewayFactory.GetSysLogGateway(ApplicationViewModel.ExecutionContext);

        private void LoadDomains()
        {
            Domains.Clear();
            foreach (var domain in Gateway.GetDomains().OrderBy(d => d))
            {
                Domains.Add(domain);
            }
            // Reset on every show: the meta domain when it is listed, otherwise the first in
            // sorted order, or null when the gateway lists no domains.
            Domain = Domains.Contains(MetaDomainId) ? MetaDomainId : Domains.FirstOrDefault();
            RaisePropertyChanged(nameof(Domain));
            // Called in the same task after Domain is set, so the information matches the chosen
            // domain.
            LoadSearchInformation();
        }

        private void LoadSearchInformation()
        {
            // With no domain, an empty result is used and the gateway is not called.
            SearchInformation = string.IsNullOrEmpty(Domain) ? new SearchInformationResult() : Gateway.GetSearchInformation(Domain);
            RaisePropertyChanged(nameof(SearchInformation));
        }

        private void Search()
        {
            LogItems.Clear();
            IEnumerable<SysLogItem> items = Gateway.Browse(Domain, From, To, Host, LogLevel, Source, CorrelationId, Count, ApplicationKey);
            // Sorted here by LogTime, newest first, whatever order the gateway returns.
            foreach (var item in items.OrderByDescending(i => i.LogTime))
            {
                LogItems.Add(item);
            }
            if (LogItems.Count == 0)
            {
                AddNotification(NotificationType.Information, ResourceHandler.GetString("NoLogItemsFound"), false);
            }
        }
    }
}

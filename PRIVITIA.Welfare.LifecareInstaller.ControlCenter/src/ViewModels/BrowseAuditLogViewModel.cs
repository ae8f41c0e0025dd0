/*
 * Reads a domain's audit log through an audit-log gateway, one page of PageSize entries at a time,
 * and lists the selected entry's context items. Every gateway call goes through Run: a background
 * task that closes notifications, sets IsLoading and turns failures into an error notification.
 * OnShow fills the domain list first. Search starts at offset zero, and the paging commands move
 * the offset by the page size. _offset and _totalCount decide which paging commands are enabled.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// Pages through the audit log of a domain, filtered by time span, category, method and user; the
    /// selected entry's context is listed beside it.
    /// </summary>
    public class BrowseAuditLogViewModel : LccPageViewModelBase
    {
        private const int PageSize = 100;
        private bool _isLoading;
        private AuditLog _selectedLog;
        private int _offset;
        private int _totalCount;

        public BrowseAuditLogViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            Logs = new ConcurrentObservableCollection<AuditLog>();
            Context = new ConcurrentObservableCollection<AuditLogContextItem>();
            Domains = new ConcurrentObservableCollection<string>();
            // The default span is the 24 hours before the page was constructed, not before each
            // search.
            Filter = new AuditFilter { Start = DateTime.Now.AddDays(-1), Stop = DateTime.Now };
        }

        public override string Name => "BrowseAuditLog";

        public AuditFilter Filter { get; }
        public ConcurrentObservableCollection<AuditLog> Logs { get; }
        public ConcurrentObservableCollection<AuditLogContextItem> Context { get; }
        public ConcurrentObservableCollection<string> Domains { get; }

        /// <summary>
        /// Rebuilds Context from the new entry; null, which Browse sets before loading, leaves the
        /// list empty.
        /// </summary>
        public AuditLog SelectedLog
        {
            get { return _selectedLog; }
            set
            {
                _selectedLog = value;
                Context.Clear();
                foreach (var context in value?.Context ?? new AuditContext[0])
                {
                    Context.Add(new AuditLogContextItem(context.Key, context.Value));
                }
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

        public ICommand SearchCommand => CreateCommand(p => Run(() => Browse(0)), p => !IsLoading);
        /// <summary>
        /// Example with 250 entries: from offset 100, Next goes to 200, since 200 &lt; 250. At 200
        /// the test 300 &lt; 250 fails, so Next is disabled.
        /// </summary>
        public ICommand NextPageCommand => CreateCommand(p => Run(() => Browse(_offset + PageSize)), p => !IsLoading && _offset + PageSize < _totalCount);
        /// <summary>
        /// Math.Max clamps the new offset at zero: from 100, Previous goes to 0 and is then
        /// disabled.
        /// </summary>
        public ICommand PreviousPageCommand => CreateCommand(p => Run(() => Browse(Math.Max(0, _offset - PageSize))), p => !IsLoading && _offset > 0);

        public override void OnShow()
        {
            Run(LoadDomains);
        }

        private Gateways.IAuditlogGateway Gateway => ApplicationViewModel.GatewayFactory.GetAuditlogGateway(ApplicationViewModel.ExecutionContext);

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
                    AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToReadAuditLog"), false);
                }
                finally
                {
                    IsLoading = false;
                }
            }).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void LoadDomains()
        {
            Domains.Clear();
            foreach (var domain in Gateway.GetDomains().OrderBy(d => d))
            {
                Domains.Add(domain);
            }
            // A domain is chosen only when none is set, so reopening the page keeps the user's
            // choice. The meta domain is preferred, then the first in sorted order, and null when
            // the gateway lists no domains.
            if (string.IsNullOrEmpty(Filter.MetaDomainId))
            {
                Filter.MetaDomainId = Domains.Contains(MetaDomainId) ? MetaDomainId : Domains.FirstOrDefault();
                RaisePropertyChanged(nameof(Filter));
            }
        }

        private void Browse(int offset)
        {
            Logs.Clear();
            SelectedLog = null;
            // Only the first element the gateway returns is read.
            var page = Gateway.Browse(Filter, offset, PageSize, false, Filter.MetaDomainId).FirstOrDefault();
            // A missing page or log list gives no entries here and a total of zero below.
            var logs = page?.LogList?.Logs ?? Enumerable.Empty<AuditLog>();
            foreach (var log in logs)
            {
                Logs.Add(log);
            }
            // Paging state changes only after the gateway call returns, so a call that throws
            // leaves the previous offset and total.
            _offset = offset;
            _totalCount = page?.LogList?.TotalCount ?? 0;
            if (Logs.Count == 0)
            {
                AddNotification(NotificationType.Information, ResourceHandler.GetString("NoLogItemsFound"), false);
            }
        }
    }
}

/*
 * Loads GEM flags from TSS into GemFlags when the page is shown and saves them back on demand.
 * Load and Save both run on background tasks, clear old notifications, and hold IsLoading true
 * while they work, which shows the wait cursor and disables SaveCommand. Each asks GetGateway for
 * a gateway built from the current TSS credentials.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PRIVITIA.Welfare.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// Lists the GEM flags of the TSS domain; the editable ones are switched and saved back to TSS.
    /// </summary>
    public class GemFlagsViewModel : LccPageViewModelBase
    {
        private bool _isLoading;

        public GemFlagsViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            GemFlags = new ConcurrentObservableCollection<GemFlag>();
        }

        public override string Name => "GemFlags";

        public ConcurrentObservableCollection<GemFlag> GemFlags { get; }

        /// <summary>
        /// Raises PropertyChanged and switches the cursor only on a real change; the finally blocks
        /// reset it even when loading or saving fails.
        /// </summary>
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

        public ICommand SaveCommand => CreateCommand(p => Task.Factory.StartNew(Save).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted), p => !IsLoading);

        public override void OnShow()
        {
            Task.Factory.StartNew(Load).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void Load()
        {
            CloseAllNotifications();
            IsLoading = true;
            try
            {
                // Cleared before reading, so a repeated show replaces the list rather than
                // appending to it.
                GemFlags.Clear();
                foreach (var flag in GetGateway().ListGemFlags())
                {
                    GemFlags.Add(flag);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteError(ex, "{0}", ex.Message);
                // The non-persistent overload is used, so this error note closes itself after ten
                // seconds.
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToLoadGemFlags"), false);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void Save()
        {
            CloseAllNotifications();
            IsLoading = true;
            var audit = ApplicationViewModel.AuditLog;
            try
            {
                // Only editable flags are sent; read-only ones stay out of the save request.
                GetGateway().SaveGemFlags(GemFlags.Where(f => f.Editable).ToList());
                // The audit log gets a Success or an Error entry with the same category and
                // action, so every save attempt is recorded.
                audit.Log(AuditStatus.Success, "Configuration", "SaveGemFlags");
                AddNotification(NotificationType.Success, ResourceHandler.GetString("ConfigurationSaved"), false);
            }
            catch (Exception ex)
            {
                audit.Log(AuditStatus.Error, "Configuration", "SaveGemFlags");
                EventLog.WriteError(ex, "{0}", ex.Message);
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToSaveGemFlags"), false);
            }
            finally
            {
                IsLoading = false;
            }
        }

        // The gateway logs in to TSS with the credentials given at the start page.
        private Gateways.IGemFlagGateway GetGateway()
        {
            // Asks the factory on each call, so changed credentials take effect at the next load
            // or save.
            return ApplicationViewModel.GatewayFactory.GetGemFlagGateway(NameServer, Login, TssPassword, TssDomainId, TssRole);
        }
    }
}

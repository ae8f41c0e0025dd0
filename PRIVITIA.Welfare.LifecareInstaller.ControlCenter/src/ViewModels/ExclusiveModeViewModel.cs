/*
 * Shows and changes whether exclusive mode is on. The state is kept as a single registry value
 * holding a fixed user name: if that value is present and matches, the mode is enabled. OnShow
 * runs LoadStatus on a background task, which sets EnableExclusiveMode from the value.
 * SaveStatusCommand runs SaveStatus on another task, which writes or removes the value according
 * to the current flag and posts a notification. IsLoadingStatus, IsSavingStatus and RestartPending
 * all feed EnableUserInterface, so the page is locked while either task runs and after a save that
 * needs a restart.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.ViewModels;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using NotificationType = PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models.NotificationType;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    public class ExclusiveModeViewModel : LccPageViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// The only user value that counts as enabled; it is compared case-insensitively both when
        /// loading and against TssUser when deciding whether a restart is required.
        /// </summary>
        private const string ExclusiveModeUser = "tssadm";
        private const string ExclusiveModeRegistrySubKey = @"SOFTWARE\Bramezo\Titan\Bramezo Security Services\ExclusiveMode\";
        private const string ExclusiveModeRegistryKey = "User";

        private bool _enableExclusiveMode;
        private bool _restartPending;
        private bool _isSavingStatus;
        private bool _isLoadingStatus;

        public override string Name
        {
            get { return "ExclusiveMode"; }
        }

        public ExclusiveModeViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
        }

        public override void OnShow()
        {
            // Fire-and-forget; the continuation runs only when LoadStatus throws past its own
            // catch, such as from CloseAllNotifications before the try block.
            Task.Factory.StartNew(LoadStatus).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Lists the properties whose changes should also refresh this getter-only value.
        /// </summary>
        [DependsOnProperty(nameof(IsSavingStatus), nameof(IsLoadingStatus), nameof(RestartPending))]
        public bool EnableUserInterface
        {
            // RestartPending is only ever set to true in this class, so once a restart is
            // requested the page stays disabled.
            get { return !IsSavingStatus && !IsLoadingStatus && !RestartPending; }
        }

        public bool EnableExclusiveMode
        {
            get { return _enableExclusiveMode; }
            set
            {
                if (_enableExclusiveMode != value)
                {
                    _enableExclusiveMode = value;
                    RaisePropertyChanged(nameof(EnableExclusiveMode));
                }
            }
        }

        public bool RestartPending
        {
            get { return _restartPending; }
            set
            {
                if (_restartPending != value)
                {
                    _restartPending = value;
                    RaisePropertyChanged(nameof(RestartPending));
                }
            }
        }

        public bool IsLoadingStatus
        {
            get { return _isLoadingStatus; }
            set
            {
                if (_isLoadingStatus != value)
                {
                    _isLoadingStatus = value;
                    // Both busy flags drive the same cursor; setting either one to false resets
                    // the cursor to null even if the other is still true.
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged(nameof(IsLoadingStatus));
                }
            }
        }

        public bool IsSavingStatus
        {
            get { return _isSavingStatus; }
            set
            {
                if (_isSavingStatus != value)
                {
                    _isSavingStatus = value;
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged(nameof(IsSavingStatus));
                }
            }
        }

        private void LoadStatus()
        {
            // Removes notifications from an earlier load or save before this run adds its own.
            CloseAllNotifications();
            IsLoadingStatus = true;
            try
            {
                string exclusiveModeUser;
                // The span passed is TimeSpan.TicksPerSecond, which is 10,000,000 ticks, or one
                // second.
                using (new MinimumWorkerTime(TimeSpan.TicksPerSecond))
                {
                    exclusiveModeUser = Registry.TryReadRegistryKey(ExclusiveModeRegistrySubKey,
                                                                    ExclusiveModeRegistryKey);
                }

                // A missing, blank or different value means disabled; the same name in other
                // letter case, such as all capitals, still counts as enabled.
                if (!String.IsNullOrWhiteSpace(exclusiveModeUser) &&
                    exclusiveModeUser.Equals(ExclusiveModeUser, StringComparison.InvariantCultureIgnoreCase))
                {
                    EnableExclusiveMode = true;
                }
                else
                {
                    EnableExclusiveMode = false;
                }
            }
            catch (Exception e)
            {
                EventLog.WriteError(e, "{0}", e.Message);
                // On failure EnableExclusiveMode keeps its earlier value and the user sees a
                // warning.
                AddNotification(NotificationType.Warning, ResourceHandler.GetString("FailedToLoadExclusiveModeStatus"));
            }
            // Sits outside the try so it also runs after a caught exception, letting the page
            // become usable again.
            IsLoadingStatus = false;
        }

        public ICommand SaveStatusCommand
        {
            // Each read of this property creates a new command object.
            get { return CreateCommand(p => ThreadedSaveStatus()); }
        }

        private void ThreadedSaveStatus()
        {
            Task.Factory.StartNew(SaveStatus).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void SaveStatus()
        {
            CloseAllNotifications();
            IsSavingStatus = true;
            try
            {
                using (new MinimumWorkerTime(TimeSpan.TicksPerSecond))
                {
                    // Reads the flag as bound from the UI at the moment the task runs; the
                    // constant user name enables the mode and removing the value disables it.
                    if (EnableExclusiveMode)
                    {
                        Registry.WriteRegistryKey(ExclusiveModeRegistrySubKey, ExclusiveModeRegistryKey,
                                                  ExclusiveModeUser);
                    }
                    else
                    {
                        Registry.RemoveRegistryKey(ExclusiveModeRegistrySubKey, ExclusiveModeRegistryKey);
                    }
                }

                // When the running user already matches, enabling takes effect at once; otherwise
                // RestartPending locks the page and the notification offers a restart button.
                bool isControlCenterRunAsTssadm = TssUser.Equals(ExclusiveModeUser, StringComparison.InvariantCultureIgnoreCase);

                if (EnableExclusiveMode)
                {
                    if (isControlCenterRunAsTssadm)
                    {
                        AddNotification(NotificationType.Information, ResourceHandler.GetString("ExclusiveModeHasBeenSuccessfullyEnabled"));
                    }
                    else
                    {
                        RestartPending = true;
                        AddNotification(NotificationType.RestartRequired, ResourceHandler.GetString("ExclusiveModeHasBeenSuccessfullyEnabledButLifecareControlCenterNeedsToBeRestarted"), ResourceHandler.GetString("RestartButtonText"), RestartApplication);
                    }
                }
                else
                {
                    // Disabling never asks for a restart.
                    AddNotification(NotificationType.Information, ResourceHandler.GetString("ExclusiveModeHasBeenSuccessfullyDisabled"));
                }
            }
            catch (Exception e)
            {
                EventLog.WriteError(e, "{0}", e.Message);
                // The warning text follows the flag that was being saved.
                AddNotification(NotificationType.Warning, EnableExclusiveMode ? ResourceHandler.GetString("FailedToEnableExclusiveMode") : ResourceHandler.GetString("FailedToDisableExclusiveMode"));
            }
            IsSavingStatus = false;
        }

        /// <summary>
        /// Callback for the restart button on the notification; it hands off to the parameterless
        /// RestartApplication overload.
        /// </summary>
        protected bool RestartApplication(NotificationItem notification)
        {
            RestartApplication();
            return true;
        }

        /// <summary>
        /// Reports no validation error for any property; under IDataErrorInfo a null string means
        /// no error.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get { return null; }
        }

        string IDataErrorInfo.Error
        {
            get { return null; }
        }
    }
}

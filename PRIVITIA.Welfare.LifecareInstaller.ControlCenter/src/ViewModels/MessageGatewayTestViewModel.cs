/*
 * Drives a page that sends a test SMS or email through the message gateway. OnShow loads the
 * message types on a background task: it first checks that a gateway username and password are
 * configured, then fills the combo list and selects the first entry. Changing the selected type
 * resets From and To to per-type defaults. The IDataErrorInfo indexer checks those fields for the
 * current type, and IsValid combines that with the state flags. The send command runs SendMessage
 * on another background task, which reports the outcome as a notification. The loading and sending
 * flags set the wait cursor and disable the interface through EnableUserInterface.
 */
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Messaging;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using PRIVITIA.Welfare.LifecareInstaller.Common;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    public class MessageGatewayTestViewModel : LccPageViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Accepts an optional leading plus followed only by digits: "+4512345678" matches, while
        /// "12 34" fails because of the space.
        /// </summary>
        private const string RegexPatternPhoneNumber = @"^(\+?[0-9]*)$";
        private const string RegexPatternEmail = @"^(.+@([^.,]+\.)+[^.,]+)$";

        /// <summary>
        /// These values are the combo item values and also the resource keys for their display
        /// text. The setter and the validator compare against them.
        /// </summary>
        private const string TypeSms = "Sms";
        private const string TypeEmail = "Email";
        private const string DefaultFromSms = "";
        private const string DefaultToSms = "";
        /// <summary>
        /// The email sender default is picked in the SelectedMessageType setter, depending on the
        /// education integration flag.
        /// </summary>
        private const string DefaultWelfareFromEmail = "noreply@welfare.example";
        private const string DefaultEducationFromEmail = "noreply@education.example";
        private const string DefaultToEmail = "";

        /// <summary>
        /// Cleared and refilled from a background task in LoadMessageTypes on every OnShow.
        /// </summary>
        private readonly ConcurrentObservableCollection<ComboBoxItem<string>> _messageTypeList = new ConcurrentObservableCollection<ComboBoxItem<string>>();

        private string _selectedMessageType;

        private bool _isConfigured;
        private bool _isSendingMessage;
        private bool _isLoadingMessageTypes;
        private string _from;
        private string _to;

        public ConcurrentObservableCollection<ComboBoxItem<string>> MessageTypeList => _messageTypeList;

        public override string Name => "MessageGatewayTest";

        public MessageGatewayTestViewModel(ApplicationViewModel applicationViewModel)
            : base(applicationViewModel)
        {
        }

        public override void OnShow()
        {
            // Exceptions thrown inside LoadMessageTypes are caught there. Only faults that escape
            // it reach OnTaskException.
            Task.Factory.StartNew(LoadMessageTypes).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        #region Binding parameters

        /// <summary>
        /// Back is blocked only while sending, not while message types are loading.
        /// </summary>
        [DependsOnProperty("IsSendingMessage")]
        public bool EnableBackButton => !IsSendingMessage;

        [DependsOnProperty("IsConfigured", "IsLoadingMessageTypes", "IsSendingMessage")]
        public bool EnableUserInterface => IsConfigured && !IsLoadingMessageTypes && !IsSendingMessage;

        /// <summary>
        /// Private and set only by LoadMessageTypes, but it still raises change notification
        /// because the computed Show and Enable properties depend on it.
        /// </summary>
        private bool IsConfigured
        {
            get => _isConfigured;
            set
            {
                if (_isConfigured != value)
                {
                    _isConfigured = value;
                    RaisePropertyChanged("IsConfigured");
                }
            }
        }

        public bool IsLoadingMessageTypes
        {
            get => _isLoadingMessageTypes;
            set
            {
                if (_isLoadingMessageTypes != value)
                {
                    _isLoadingMessageTypes = value;
                    // true shows the wait cursor, and null restores the default cursor.
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged("IsLoadingMessageTypes");
                }
            }
        }

        public bool IsSendingMessage
        {
            get => _isSendingMessage;
            set
            {
                if (_isSendingMessage != value)
                {
                    _isSendingMessage = value;
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged("IsSendingMessage");
                }
            }
        }

        public string SelectedMessageType
        {
            get => _selectedMessageType;
            set
            {
                // Defaults are applied only on a real change, so picking the already selected type
                // keeps whatever the user typed.
                if (value != _selectedMessageType)
                {
                    _selectedMessageType = value;

                    // Update the values in from and to
                    switch (value ?? string.Empty)
                    {
                        case TypeSms:
                            From = DefaultFromSms;
                            To = DefaultToSms;
                            break;
                        case TypeEmail:
                            From = InstallationParametersUtil.IsEnabled(ApplicationViewModel.InstallationParameters, CountryAndSfk.Integrations.LmgIntegrations.message_gateway_education) ? DefaultEducationFromEmail : DefaultWelfareFromEmail;
                            To = DefaultToEmail;
                            break;
                        default:
                            From = string.Empty;
                            To = string.Empty;
                            break;
                    }

                    RaisePropertyChanged("SelectedMessageType");
                }
            }
        }

        [DependsOnProperty("IsConfigured", "SelectedMessageType")]
        public bool ShowFromTextBox => IsConfigured && SelectedMessageType == TypeEmail;

        [DependsOnProperty("IsConfigured", "SelectedMessageType")]
        public bool ShowToTextBox => IsConfigured && (SelectedMessageType == TypeSms || SelectedMessageType == TypeEmail);

        [DependsOnProperty("SelectedMessageType")]
        public string From
        {
            get => _from;
            set
            {
                if (value != _from)
                {
                    _from = value;
                    RaisePropertyChanged("From");
                }
            }
        }

        [DependsOnProperty("SelectedMessageType")]
        public string To
        {
            get => _to;
            set
            {
                if (value != _to)
                {
                    _to = value;
                    RaisePropertyChanged("To");
                }
            }
        }
        #endregion

        private void LoadMessageTypes()
        {
            // Setting the loading flag disables the interface for the whole reload.
            CloseAllNotifications();
            IsLoadingMessageTypes = true;
            try
            {
                // Clearing the selection before emptying the list blanks From and To through the
                // setter's default branch.
                SelectedMessageType = string.Empty;
                _messageTypeList.Clear();

                // The configuration read can throw; the catch below then clears the selection and
                // shows an error.
                IsConfigured = IsLmgConfigured();
                if (IsConfigured)
                {
                    _messageTypeList.Add(new ComboBoxItem<string>(ResourceHandler.GetString(TypeSms), TypeSms));
                    _messageTypeList.Add(new ComboBoxItem<string>(ResourceHandler.GetString(TypeEmail), TypeEmail));
                    // The first entry is SMS, so a configured gateway starts with the SMS defaults
                    // in From and To.
                    SelectedMessageType = MessageTypeList.FirstOrDefault()?.Value ?? string.Empty;
                }
                else
                {
                    // When the gateway is not configured, the list stays empty and
                    // EnableUserInterface is false.
                    AddNotification(NotificationType.Warning, ResourceHandler.GetString("MessageClientIsNotConfigured"));
                }
            }
            catch (Exception ex)
            {
                // Reset so From and To are blank and IsValid cannot become true after a failed
                // load.
                SelectedMessageType = string.Empty;
                EventLog.WriteError(ex, "{0}", ex.Message);
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToLoadMessageTypes"));
            }
            // Reached after both a successful load and a handled failure.
            IsLoadingMessageTypes = false;
        }

        private bool IsLmgConfigured()
        {
            var reader = ApplicationViewModel.GatewayFactory.GetReader(MetaDomainId);
            // Both keys must exist and be non-blank. The && short-circuits, so the password is not
            // read if the username lookup fails. The values are only checked here, never used.
            return reader.TryGetString("Common.Services.MessageGateway.Agent.Configuration.Username", out var userName) &&
                   reader.TryGetString("Common.Services.MessageGateway.Agent.Configuration.Password", out var userPassword) &&
                   !string.IsNullOrWhiteSpace(userName) &&
                   !string.IsNullOrWhiteSpace(userPassword);
        }

        #region Commands
        /// <summary>
        /// CreateCommand is called on each read of this property.
        /// </summary>
        public ICommand SendMessageCommand => CreateCommand(p => ThreadedSendMessage());

        private void ThreadedSendMessage()
        {
            Task.Factory.StartNew(SendMessage).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void SendMessage()
        {
            CloseAllNotifications();
            IsSendingMessage = true;
            try
            {
                var subject = ResourceHandler.GetString("TestMessage");
                var body = ResourceHandler.GetString("ThisIsATestMessageSentFromLifecareControlCenter");
                // Uses the same education flag as the email sender default, so both follow one
                // installation parameter.
                var subSystem = InstallationParametersUtil.IsEnabled(ApplicationViewModel.InstallationParameters, CountryAndSfk.Integrations.LmgIntegrations.message_gateway_education) ? PRIVITIA.Welfare.Common.Messaging.SubSystem.Education : PRIVITIA.Welfare.Common.Messaging.SubSystem.Welfare;
                // A new client is built for every send.
                var messageClient = new MessageClient("PRIVITIA.Welfare.LifecareInstaller.ControlCenter", ApplicationViewModel.ExecutionContext, subSystem);

                // The success message uses this recipient: for SMS it is the prefixed number, not
                // the raw input.
                string to;
                string messageId;
                switch (SelectedMessageType)
                {
                    case TypeSms:
                        // Only To is used for SMS; the country prefix comes from CountryCode.
                        to = GetPhoneNumberWithCountryPrefix(To);
                        messageId = messageClient.SendSms(to, body);
                        break;
                    case TypeEmail:
                        to = To;
                        messageId = messageClient.SendEmail(From, To, subject, body);
                        break;
                    // Reached when no type is selected. The catch below logs this and shows the
                    // send-failure notification.
                    default:
                        throw new Exception("Invalid message type");
                }

                // A blank message id counts as failure and goes through the same catch as a thrown
                // exception.
                if (string.IsNullOrWhiteSpace(messageId))
                {
                    throw new Exception("No message id has been returned from Lifecare Message Gateway");
                }

                AddNotification(NotificationType.Success, ResourceHandler.GetString("MessageHasBeenSuccessfullySentToRecipient", to));
            }
            catch (Exception ex)
            {
                EventLog.WriteError(ex, "{0}", ex.Message);
                // The lowercased type is inserted into the text, for example "sms" or "email".
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToSendMessage", SelectedMessageType.ToLower()));
            }
            IsSendingMessage = false;
        }

        private string GetPhoneNumberWithCountryPrefix(string phoneNumber)
        {
            // CountryCode is lowercased before the prefix lookup, and the result is combined with
            // the raw number.
            return PhoneNumberUtil.GetPhoneNumberWithCountryPrefix(PhoneNumberUtil.GetCountryPrefix(CountryCode.ToLower()), phoneNumber);
        }
        #endregion

        #region Validation

        private static bool ValidateRegex(string value, string pattern)
        {
            // Blank input always fails, so the phone pattern, which alone would match an empty
            // string, never accepts a blank field.
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            return Regex.IsMatch(value, pattern, RegexOptions.IgnoreCase);
        }

        [DependsOnProperty("IsConfigured", "IsLoadingMessageTypes", "IsSendingMessage", "SelectedMessageType", "From", "To")]
        public bool IsValid => IsConfigured && !IsLoadingMessageTypes && !IsSendingMessage && IsValidProperty("From") && IsValidProperty("To");

        /// <summary>
        /// A null return means valid. From is always valid for SMS, and any other type or property
        /// name also yields null.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case "From":
                        switch (SelectedMessageType)
                        {
                            case TypeSms:
                                return null;
                            case TypeEmail:
                                if (!ValidateRegex(From, RegexPatternEmail))
                                {
                                    return "Invalid email address";
                                }
                                return null;
                        }
                        break;
                    case "To":
                        switch (SelectedMessageType)
                        {
                            case TypeSms:
                                if (!ValidateRegex(To, RegexPatternPhoneNumber))
                                {
                                    return "Invalid phone number";
                                }
                                return null;
                            case TypeEmail:
                                if (!ValidateRegex(To, RegexPatternEmail))
                                {
                                    return "Invalid email address";
                                }
                                return null;
                        }
                        break;
                }
                return null;
            }
        }

        /// <summary>
        /// There is no object-level error; all validation is per property.
        /// </summary>
        string IDataErrorInfo.Error => null;

        /// <summary>
        /// The indexer is an explicit interface member, so it is only callable through the
        /// interface; this property gives IsValidProperty that view of the instance.
        /// </summary>
        private IDataErrorInfo ErrorInfo => this;

        private bool IsValidProperty(string propertyName)
            => ErrorInfo[propertyName] == null;
        #endregion
    }
}

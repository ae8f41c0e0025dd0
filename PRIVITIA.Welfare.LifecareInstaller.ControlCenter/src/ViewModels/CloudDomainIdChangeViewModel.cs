/*
 * Reads the cloud domain id from the metadata configuration when the page is shown, lets the user
 * edit it with validation, and on command writes the value to both the metadata server and a TSS
 * security object. Loading and saving each run on a background task, with IsLoading and
 * IsChangingCloudDomainId driving the cursor and which controls are enabled. Saving writes the
 * metadata value first and the TSS value second, so a failure in the TSS step leaves the metadata
 * value already written. Every save attempt is recorded in the audit log as success or failure,
 * and the outcome is shown as a notification.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVITIA.Welfare.Common.Log;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Exceptions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.ValidationRules;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// ViewModel for changing the cloud domain id.
    /// </summary>
    public class CloudDomainIdChangeViewModel : LccPageViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Metadata key for the value; the next three constants form the object/section/key path
        /// used in TSS.
        /// </summary>
        private const string CloudDomainIdMetaKey = "Common.Domain.CloudId";
        private const string CloudDomainIdTssObject = "TCC.Konfiguration";
        private const string CloudDomainIdTssSection = "Cloud";
        private const string CloudDomainIdTssKey = "Domain";

        private readonly ConfigurationManagerHelper _configurationManagerHelper;

        private bool _isLoading;
        private bool _isChangingCloudDomainId;
        private string _cloudDomainId;

        public string CloudDomainId
        {
            get { return _cloudDomainId; }
            set
            {
                if (value != _cloudDomainId)
                {
                    _cloudDomainId = value;
                    RaisePropertyChanged("CloudDomainId");
                }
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
                    RaisePropertyChanged("IsLoading");
                }
            }
        }

        public bool IsChangingCloudDomainId
        {
            get { return _isChangingCloudDomainId; }
            set
            {
                if (_isChangingCloudDomainId != value)
                {
                    _isChangingCloudDomainId = value;
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged("IsChangingCloudDomainId");
                }
            }
        }

        [DependsOnProperty("IsChangingCloudDomainId")]
        public bool EnableBackButton
        {
            get { return !IsChangingCloudDomainId; }
        }

        [DependsOnProperty("IsLoading", "IsChangingCloudDomainId")]
        public bool EnableUserInterface
        {
            get { return !IsLoading && !IsChangingCloudDomainId; }
        }

        /// <summary>
        /// Gets the name of this view model.
        /// </summary>
        public override string Name { get { return "CloudDomainIdChange"; } }

        public CloudDomainIdChangeViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            // The helper is bound to the metadata service URI once and reused for both reading and
            // writing.
            _configurationManagerHelper = new ConfigurationManagerHelper(MetaServiceUri);
        }

        /// <summary>
        /// Run the load CloudDomainId thread.
        /// </summary>
        public override void OnShow()
        {
            // Loading runs off the UI thread; a faulted task goes to OnTaskException.
            Task.Factory.StartNew(InitCloudDomainId).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// The load CloudDomainId thread.
        /// </summary>
        private void InitCloudDomainId()
        {
            IsLoading = true;
            try
            {
                // finally resets IsLoading even when the read throws, and the exception then
                // faults the task.
                CloudDomainId = _configurationManagerHelper.ReadString(MetaDomainId, CloudDomainIdMetaKey, false);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Gets a command for changing thc CloudDomainId.
        /// </summary>
        public ICommand ChangeCloudDomainIdCommand
        {
            // The command only requires a non-null value; an empty string is allowed and leads to
            // removing the metadata key.
            get { return CreateCommand(p => ThreadedChangeCloudDomainId(), p => CloudDomainId != null); }
        }

        /// <summary>
        /// Runs the change CloudDomainId thread.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exceptions are handled.")]
        private void ThreadedChangeCloudDomainId()
        {
            Task.Factory.StartNew(ChangeCloudDomainId).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// The change CloudDomainId thread.
        /// </summary>
        private void ChangeCloudDomainId()
        {
            CloseAllNotifications();

            IsChangingCloudDomainId = true;

            var auditLog = ApplicationViewModel.AuditLog;
            // The attempted value is put into the audit entry before saving, so both outcomes
            // record it; null is logged as empty.
            auditLog.AddInformation("Description", CloudDomainId ?? string.Empty);
            try
            {
                // Null is normalised to empty so that both save steps receive a string.
                var cloudDomain = CloudDomainId ?? string.Empty;
                SaveMetaValue(cloudDomain);
                SaveTssValue(cloudDomain);

                auditLog.Log(AuditStatus.Success, "Configuration", "CloudDomainId-Change");
                AddNotification(NotificationType.Success, ResourceHandler.GetString("CloudDomainIdChangedSuccessfully"), false);
            }
            catch (Exception exception)
            {
                auditLog.Log(AuditStatus.Failure, "Configuration", "CloudDomainId-Change");
                EventLog.WriteError(exception, "{0}", new object[] { exception.Message });
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToChangeCloudDomainId"), false);
            }

            IsChangingCloudDomainId = false;
        }

        /// <summary>
        /// Update the metadata server with the new value.
        /// </summary>
        private void SaveMetaValue(string domain)
        {            
            // Empty or whitespace-only input removes the key instead of storing blank text; Flush
            // follows either branch.
            if (string.IsNullOrWhiteSpace(domain))
            {
                _configurationManagerHelper.Remove(MetaDomainId, CloudDomainIdMetaKey);
            }
            else
            {
                _configurationManagerHelper.WriteString(MetaDomainId, CloudDomainIdMetaKey, domain);
            }
            _configurationManagerHelper.Flush();
        }

        private void SaveTssValue(string domain)
        {
            var service = new NameService(new[] { new TnsServerAddress { Address = NameServer } });
            // The TSS address comes from a name-service lookup and only the first entry returned
            // is used; no entry raises a LoginException.
            var tnsServerInfo = service.Lookup("tss", string.Empty).FirstOrDefault();
            if (tnsServerInfo != null)
            {
                using (var tss = new SecurityService(tnsServerInfo.ServiceAddress.Host, tnsServerInfo.ServiceAddress.Port, TssDomainId))
                {
                    try
                    {
                        tss.Connect(Login, TssPassword);
                    }
                    catch (Exception)
                    {
                        // The connect failure is replaced by a LoginException naming the host and
                        // domain, without the original exception attached.
                        throw new LoginException("Failed to login to tss server " + tnsServerInfo.ServiceAddress.Host + "/" +  TssDomainId + ".");
                    }
                    
                    try
                    {
                        // Activating the role follows a successful login, and the role's failure
                        // is reported as ActivateRoleException.
                        tss.ActivateRole(TssRole);
                    }
                    catch (Exception)
                    {
                        throw new ActivateRoleException("Failed to activate " + TssRole + " for domain " + TssDomainId + ".");
                    }
                    
                    // Opened with write protection; a false return from Write is turned into an
                    // exception, and both the object and the connection are disposed by their
                    // using blocks.
                    using (var obj = tss.OpenObject(CloudDomainIdTssObject, SecurityObjectType.Object, OpenAttribute.Protect_Write))
                    {
                        if (!obj.Write(CloudDomainIdTssSection, CloudDomainIdTssKey, domain, WriteAttribute.Replace_key_and_set_type_protect))
                        {
                            throw new Exception("Failed to write key(" + CloudDomainIdTssObject + "/" + CloudDomainIdTssSection + "/" + CloudDomainIdTssKey + ") for domain " + TssDomainId + ".");
                        }
                    }
                }
            }
            else
            {
                throw new LoginException("SaveTssValue error, Nameservice lookup to tss failed");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current user input is valid or not. Used to
        /// enable or disable the commands.
        /// </summary>
        [DependsOnProperty("IsLoading", "IsChangingCloudDomainId", "CloudDomainId")]
        public bool IsValid
        {
            // Valid only while nothing is loading or saving and the id passes the indexer's check.
            get { return !IsLoading && !IsChangingCloudDomainId && IsValidProperty("CloudDomainId"); }
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        string IDataErrorInfo.Error { get { return null; } }

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "The complexity should be ok. It's just odd behaviour from static code analysis tools.")]
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                ValidationResult validationResult;
                // Only CloudDomainId is validated; a null or empty value skips the rule and counts
                // as valid, in line with SaveMetaValue removing the key.
                if (propertyName == "CloudDomainId")
                {
                    validationResult = (string.IsNullOrEmpty(CloudDomainId) ? null : new MetaDomainNameRule(DomainState.Valid, true).Validate(CloudDomainId, null));
                }
                else
                {
                    return null;
                }

                // A passing WPF ValidationResult has null ErrorContent, so a valid value and a
                // skipped rule both yield null.
                return validationResult == null ? null : (string)validationResult.ErrorContent;
            }
        }

        /// <summary>
        /// Exposes the explicitly implemented indexer to this class's own code.
        /// </summary>
        private IDataErrorInfo ErrorInfo { get { return this; } }

        /// <summary>
        /// Returns a value indicating whether a given property has a
        /// valid value or not.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>True if the property is valid, otherwise false.</returns>
        private bool IsValidProperty(string propertyName)
        {
            // Null from the indexer means no error for that property.
            return ErrorInfo[propertyName] == null;
        }
    }
}

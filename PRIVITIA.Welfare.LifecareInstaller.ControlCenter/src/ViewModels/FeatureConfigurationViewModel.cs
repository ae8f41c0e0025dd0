/*
 * Runs the configuration page for one feature: it loads the feature's description and values on a
 * worker task, lets the operator change the enabled flag and list values, and saves on another
 * task. A save first writes the enabled flag to stored configuration, then sends values and
 * activation to the feature's service and writes an audit entry. If either step fails, it writes
 * the flag back to its old value. Two manual-reset events gate the FeatureDescription and
 * FeatureValues getters, so readers block until loading has assigned them. The busy flags drive
 * the enabled state of the buttons and the wait cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using PRIVITIA.Welfare.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using System.Threading;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using Feature = PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models.Feature;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    public class FeatureConfigurationViewModel : LccPageViewModelBase, IDisposable
    {
        /// <summary>
        /// Bound list edits keyed by field name. Save copies each entry into the FieldValueList of
        /// the same name before sending.
        /// </summary>
        readonly Dictionary<string, IEnumerable<DynamicFieldValueObject>> _featureListValues;
        /// <summary>
        /// When a wait handle is unsignaled, readers of the matching property block until its
        /// setter runs. Load runs that setter on every path, including failure.
        /// </summary>
        readonly ManualResetEventSlim _featureDescriptionEvent;
        readonly ManualResetEventSlim _featureValuesEvent;
        readonly Feature _feature;
        /// <summary>
        /// "*" for features whose Id starts with "System_" (case-insensitive, so "system_X" also
        /// matches); otherwise the inherited MetaDomainId. Every gateway, writer and service call
        /// uses it.
        /// </summary>
        readonly string _metadomainId;
        
        bool _isSavingFeature;
        bool _isLoadingFeature;
        bool _isFeatureLoadedSuccessfully;
        bool _featureEnabled;
        FeatureValues _featureValues;
        FeatureDescription _featureDescription;

        public override string Name => "FeatureConfiguration";

        /// <summary>
        /// With the default eventSet of true, both events start signaled, so the getters never
        /// block, even before Load. Passing false makes readers wait for the first load.
        /// </summary>
        public FeatureConfigurationViewModel(ApplicationViewModel applicationViewModel, Feature feature, bool eventSet = true) : base(applicationViewModel)
        {
            _feature = feature;
            _featureEnabled = feature.Enabled;
            _featureValuesEvent = new ManualResetEventSlim(eventSet);
            _featureListValues = new Dictionary<string, IEnumerable<DynamicFieldValueObject>>();
            _featureDescriptionEvent = new ManualResetEventSlim(eventSet);

            if (_feature.Id.StartsWith("System_", StringComparison.InvariantCultureIgnoreCase))
            {
                _metadomainId = "*";
            }
            else
            {
                _metadomainId = MetaDomainId;
            }
        }

        /// <summary>
        /// Loading runs on a worker task so the page stays responsive. Only a faulted task reaches
        /// OnTaskException.
        /// </summary>
        public override void OnShow()
        {
            Task.Factory.StartNew(LoadWithStatus).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);            
        }
        
        #region Databinding
        [DependsOnProperty("IsSavingFeature")]
        public bool EnableBackButton => !IsSavingFeature;

        /// <summary>
        /// Save and the checkbox stay disabled during load or save and after a failed load. For
        /// example, a load that threw leaves IsFeatureLoadedSuccessfully false, so both stay off
        /// until a later load succeeds.
        /// </summary>
        [DependsOnProperty("IsLoadingFeature", "IsSavingFeature", "IsFeatureLoadedSuccessfully")]
        public bool EnableSaveButton => !IsLoadingFeature && !IsSavingFeature && IsFeatureLoadedSuccessfully;

        [DependsOnProperty("IsLoadingFeature", "IsSavingFeature", "IsFeatureLoadedSuccessfully")]
        public bool EnableCheckBox => !IsLoadingFeature && !IsSavingFeature && IsFeatureLoadedSuccessfully;

        /// <summary>
        /// Field editors also require the feature to be enabled, so clearing the checkbox disables
        /// them at once.
        /// </summary>
        [DependsOnProperty("FeatureEnabled", "IsLoadingFeature", "IsSavingFeature", "IsFeatureLoadedSuccessfully")]
        public bool EnableUserInterface => FeatureEnabled && !IsLoadingFeature && !IsSavingFeature && IsFeatureLoadedSuccessfully;

        public bool IsLoadingFeature
        {
            get => _isLoadingFeature;
            set
            {
                if (_isLoadingFeature != value)
                {
                    _isLoadingFeature = value;
                    // Passing null for false clears the wait cursor. Loading and saving share this
                    // cursor, and whichever flag was set last decides it.
                    SetCursorType(value ? System.Windows.Input.Cursors.Wait : null);
                    RaisePropertyChanged(nameof(IsLoadingFeature));
                }
            }
        }

        public bool IsSavingFeature
        {
            get => _isSavingFeature;
            set
            {
                if (_isSavingFeature != value)
                {
                    _isSavingFeature = value;
                    SetCursorType(value ? System.Windows.Input.Cursors.Wait : null);
                    RaisePropertyChanged(nameof(IsSavingFeature));
                }
            }
        }

        [DependsOnProperty(nameof(FeatureValues))]
        public bool IsFeatureValuesSet => _featureValuesEvent.IsSet;

        public string FeatureName => _feature.Name;

        public bool FeatureEnabled
        {
            get => _featureEnabled;
            set
            {
                if (_featureEnabled != value)
                {
                    _featureEnabled = value;
                    RaisePropertyChanged(nameof(FeatureEnabled));
                }
            }
        }

        public bool IsFeatureLoadedSuccessfully
        {
            get => _isFeatureLoadedSuccessfully;
            set
            {
                if (_isFeatureLoadedSuccessfully != value)
                {
                    _isFeatureLoadedSuccessfully = value;
                    RaisePropertyChanged(nameof(IsFeatureLoadedSuccessfully));
                }
            }
        }

        public FeatureValues FeatureValues
        {
            get
            {
                // Blocks the caller while the event is unsignaled, which happens only when the
                // constructor received eventSet false. After Dispose the wait can no longer be
                // used.
                _featureValuesEvent.Wait();
                return _featureValues;
            }
            set
            {
                if (_featureValues != value)
                {
                    _featureValues = value;
                    RaisePropertyChanged(nameof(FeatureValues));
                    // Also raises a change notification under the name FeatureFieldValues.
                    RaisePropertyChanged("FeatureFieldValues");
                }
                // The event is set even when the value is unchanged, so waiting readers are
                // released when Load assigns null again after a failure.
                _featureValuesEvent.Set();
            }
        }

        [DependsOnProperty(nameof(FeatureDescription))]
        public bool IsFeatureDescriptionSet => _featureDescriptionEvent.IsSet;

        public FeatureDescription FeatureDescription 
        {
            get
            {
                _featureDescriptionEvent.Wait();
                return _featureDescription;
            }
            set
            {
                if (_featureDescription != value)
                {
                    _featureDescription = value;
                    RaisePropertyChanged(nameof(FeatureDescription));
                }
                _featureDescriptionEvent.Set();
            }
        }

        public Dictionary<string, IEnumerable<DynamicFieldValueObject>> FeatureListValues => _featureListValues;  

        /// <summary>
        /// Each execution starts a separate save task. EnableSaveButton going false while
        /// IsSavingFeature is true is what keeps saves from overlapping.
        /// </summary>
        public System.Windows.Input.ICommand SaveFeatureConfigurationCommand => CreateCommand(_ => { ThreadedSave(); });
        #endregion

        void ThreadedSave()
        {
            Task.Factory.StartNew(SaveWithStatus).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// The finally resets IsSavingFeature even when Save throws, so the buttons and cursor
        /// recover. The exception then faults the task and reaches OnTaskException.
        /// </summary>
        void SaveWithStatus()
        {
            IsSavingFeature = true;
            try
            {
                Save();
            }
            finally
            {
                IsSavingFeature = false;
            }
        }

        /// <summary>
        /// Compares the enabled flag last persisted in _feature.Enabled with the checkbox value.
        /// From that difference it decides whether any state write, activation or rollback happens
        /// at all.
        /// </summary>
        internal void Save()
        {
            CloseAllNotifications();
            var previousState = _feature.Enabled;
            var newState = FeatureEnabled;

            // When the states are equal, this does nothing and succeeds. When the write fails,
            // values are never sent and only its error messages are shown.
            FeatureResult setFeatureStateResult = SetFeatureState(previousState, newState);

            if (setFeatureStateResult.Success)
            {
                try
                {
                    // The first SetFeatureState has already set _feature.Enabled to newState, so
                    // the pair passed here still describes the transition being made.
                    var setFeatureValuesResult = SetFeatureValues(previousState, newState);
                    setFeatureStateResult.Merge(setFeatureValuesResult);
                    if (setFeatureStateResult.Success)
                    {
                        setFeatureStateResult.Messages.Add(CreateFeatureMessage(true, "ConfigurationSaved"));
                    }
                    else
                    {
                        // Supplies a generic message when a service reported failure without any
                        // text, so the operator always sees an error.
                        if (setFeatureStateResult.Messages.Count == 0)
                        {
                            setFeatureStateResult.Messages.Add(CreateFeatureMessage(false, "FailedToSetFeatureValues1Arg", "Service returned failure"));
                        }
                        
                        // Writes the previous flag back. If both states were equal, nothing was
                        // written and this call also does nothing.
                        SetFeatureState(newState, previousState);
                    }
                }
                catch (Exception)
                {
                    // Rolls back the flag before rethrowing, so an unexpected exception, such as a
                    // list key with no matching field, does not leave the new state persisted.
                    SetFeatureState(newState, previousState);
                    throw;
                }
            }

            // Success messages are shown as information and failures as errors, in the order they
            // were added.
            foreach (var message in setFeatureStateResult.Messages)
            {
                AddNotification(message.Success ? NotificationType.Information : NotificationType.Error, message.Message, false);
            }
        }

        /// <summary>
        /// A feature without a Uri has no service, so the result is success and only the audit
        /// entry is written. Values are sent only when enabling. Disabling goes straight to
        /// deactivation.
        /// </summary>
        FeatureResult SetFeatureValues(bool currentState, bool newState)
        {
            FeatureResult setFeatureResult;
            if (_feature.Uri == null)
            {
                setFeatureResult = new FeatureResult { Success = true };
            }
            else
            {
                var gw = ApplicationViewModel.GatewayFactory.GetFeatureGateway(_metadomainId);
                var featureWs = gw.CreateFeatureWSForFeature(_feature);
                setFeatureResult = newState ? SetFeatureValuesUsingService(featureWs) : new FeatureResult { Success = true };
                if (setFeatureResult.Success)
                {                    
                    // Activation or deactivation happens only after the values were accepted. Its
                    // messages and status are merged into the same result.
                    setFeatureResult.Merge(SetFeatureStateUsingService(currentState, newState, featureWs));
                }
            }

            // One audit entry is written for every call, whether it succeeded or failed.
            var status = setFeatureResult.Success ? AuditStatus.Success : AuditStatus.Failure;
            var auditLog = ApplicationViewModel.AuditLog;
            auditLog.AddInformation("FeatureId", _feature.Id);
            auditLog.AddInformation("FeatureState", newState.ToString());

            auditLog.Log(status, "Configuration", "SetFeatureValues");

            return setFeatureResult;
        }
        /// <summary>
        /// Precondition: FeatureValues must have been assigned.
        /// </summary>
        internal FeatureResult SetFeatureValuesUsingService(IFeatureWS featureWs)
        {
            if (!IsFeatureValuesSet)
                throw new InvalidOperationException($"{nameof(FeatureValues)} must be set");

            // First throws if no field has the key's name, and the cast throws if that field is
            // not a FieldValueList. Both happen outside the try below, so they reach Save's catch,
            // which rolls back.
            foreach (var fieldValues in FeatureListValues)
            {
                ((FieldValueList)FeatureValues.Values.First(f => f.Name == fieldValues.Key))
                    .Values = fieldValues.Value.Select(v => v.FieldValueObject).ToList();
            }
            
            try
            {
                // The values are copied into a new object so the SqlCredentials entry can be left
                // out of what is sent, while FeatureValues still holds it for the activation step.
                var modifiedFeatureValues = new FeatureValues();
                modifiedFeatureValues.Values.AddRange(FeatureValues.Values);
                var sqlCredentials = modifiedFeatureValues.Values.FirstOrDefault(v => v.Name.Equals("SqlCredentials"));

                if (sqlCredentials != null)
                {
                    modifiedFeatureValues.Values.Remove(sqlCredentials);
                }

                // The culture passed to the service is fixed and does not depend on the domain's
                // default culture used when loading.
                return featureWs.SetFeatureValues(_metadomainId, _feature.Id, modifiedFeatureValues, "en-GB");
            }
            catch (Exception e)
            {
                EventLog.WriteError(e,"{0}", e.Message);
                // Service exceptions become a failed result carrying the stack trace and a
                // formatted message, so Save can roll back instead of faulting.
                return new FeatureResult
                {
                    Log = e.StackTrace,
                    Messages = new List<FeatureMessage> { CreateFeatureMessage(false, "FailedToSetFeatureValues1Arg", e.Message) },
                    Success = false
                };
            }
        }

        internal FeatureResult SetFeatureStateUsingService(bool currentState, bool newState, IFeatureWS featureWs)
        {
            //To prevent unnecessary calls.
            if (currentState == newState)
                return new FeatureResult { Success = true };

            try
            {
                // The culture string passed here is the same fixed one used when sending values.
                var result = newState ? featureWs.ActivateFeature(_metadomainId, _feature.Id, "en-GB") : featureWs.DeactivateFeature(_metadomainId, _feature.Id, "en-GB");

                var sqlCredentials = FeatureValues.Values.FirstOrDefault(v => v.Name.Equals("SqlCredentials")) as FieldValueObject;
                
                // Runs the extra install only on a successful activation and only if the loaded
                // values contain a SqlCredentials entry of type FieldValueObject. Missing
                // SqlSource, SqlUsername or SqlPassword fields are passed on as null.
                if (sqlCredentials != null && result.Success && newState)
                {
                    //Activation with sql credentials requires manual installation of operational ws.
                    var server = sqlCredentials.Fields.FirstOrDefault(f => f.Name.Equals("SqlSource"))?.Value;
                    var username = sqlCredentials.Fields.FirstOrDefault(f => f.Name.Equals("SqlUsername"))?.Value;
                    var password = sqlCredentials.Fields.FirstOrDefault(f => f.Name.Equals("SqlPassword"))?.Value;

                    var installResult = featureWs.RunOperationalWsInstallWithCredentials(_metadomainId, _feature.Id, server, username, password);

                    // The installer's first message replaces the resource text when there is one.
                    // Either one becomes the argument of the activation failure message.
                    if (!installResult.Success)
                    {
                        featureWs.DeactivateFeature(_metadomainId, _feature.Id, "en-GB");
                        var message = ResourceHandler.GetString("FailedToRunOperationalWsInstall");

                        if (installResult.Messages.Any())
                        {
                            message = installResult.Messages.First().Message;
                        }

                        return new FeatureResult
                        {
                            Messages = new List<FeatureMessage>
                            {
                                CreateFeatureMessage(false, "FailedToActivateFeature1Arg", message)
                            },
                            Success = false
                        };
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                EventLog.WriteError(e,"{0}", e.Message);
                return new FeatureResult
                {
                    Success = false,
                    Messages = new List<FeatureMessage>
                    {
                        CreateFeatureMessage(false, newState ? "FailedToActivateFeature1Arg" : "FailedToDeactivateFeature1Arg", e.Message)
                    }
                };
            }
        }

        /// <summary>
        /// Writes the feature flag to stored configuration under the key Common.Features.{Id} as
        /// "True" or "False". FeatureEnabled and _feature.Enabled are updated only after the flush
        /// succeeds, so a failed write leaves both unchanged.
        /// </summary>
        internal FeatureResult SetFeatureState(bool currentState, bool newState)
        {
            //To prevent unnecessary writes.
            if (currentState == newState) 
                return new FeatureResult { Success = true };
            
            // AddValue sits outside the try, so an exception while queuing the value propagates to
            // the caller. Only flush failures become a failed result.
            var writer = ApplicationViewModel.GatewayFactory.GetWriter(_metadomainId);
            writer.AddValue("*-*", State.Default, $"Common.Features.{_feature.Id}", newState ? "True" : "False");
            
            try
            {
                 writer.Flush();
                 FeatureEnabled = newState;
                _feature.Enabled = newState;
                return new FeatureResult(){Success = true};
            }
            catch (Exception e)
            {
                return new FeatureResult
                {
                    Messages = new List<FeatureMessage>()
                    {
                        CreateFeatureMessage(false, "FailedToSetFeatureActiveState1Arg", e.Message)
                    },
                    Success = false,
                };
            }
        }

        /// <summary>
        /// Sets the loading flag for the duration of Load, which disables Save and the checkbox
        /// until it finishes.
        /// </summary>
        void LoadWithStatus()
        {
            IsLoadingFeature = true;
            try
            {
                Load();
            }
            finally
            {
                IsLoadingFeature = false;
            }
        }
        void Load()
        {
           
            CloseAllNotifications();
            try
            {
                // there is no uri since the feature-ws is not deployed yet, or it does not provide any feature configuration
                if (_feature.Uri == null)
                {
                    // A feature without a Uri still counts as loaded, so Save and the checkbox are
                    // usable. FeatureValues stays null, and SetFeatureValues then never touches
                    // it.
                    FeatureDescription = new FeatureDescription { Description = ResourceHandler.GetString("FeatureNotConfigurableDesription") };
                    FeatureValues = null;
                    IsFeatureLoadedSuccessfully = true;
                    return;
                }
                // The description is requested in the domain's default culture. The values are
                // requested without a culture.
                var configurationDomain = ConfigurationManager.GetDomain(_metadomainId);
                var featureWS = ApplicationViewModel.GatewayFactory.GetFeatureGateway(_metadomainId).CreateFeatureWSForFeature(_feature);
                FeatureDescription = featureWS.GetFeatureDescription(_feature.Id, configurationDomain.DefaultCulture.ToString(), _metadomainId);
                FeatureValues = featureWS.GetFeatureValues(_metadomainId, _feature.Id);
                IsFeatureLoadedSuccessfully = true;
            }
            catch (Exception e)
            {
                // Nulling both properties still sets their events, which releases any reader
                // blocked in a getter.
                IsFeatureLoadedSuccessfully = false;
                FeatureDescription = null;
                FeatureValues = null;
                EventLog.WriteError(e,"{0}", e.Message);
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToLoadFeatureConfiguration"), false);
            }
        }

        /// <summary>
        /// Formats the resource text with args. For example, "FailedToActivateFeature1Arg" with
        /// e.Message fills its single placeholder with the exception text.
        /// </summary>
        private FeatureMessage CreateFeatureMessage(bool success, string resourceId, params object[] args)
        {
            return new FeatureMessage { Message = string.Format(ResourceHandler.GetString(resourceId), args), Success = success };
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the two wait handles are released. The getters must not be read after disposal,
        /// because Wait would then fail.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _featureDescriptionEvent?.Dispose();
                _featureValuesEvent?.Dispose();
            }
        }
    }
}

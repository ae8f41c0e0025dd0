using System;
using System.Threading.Tasks;
using System.Windows.Input;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// Lists the SAML federation profiles of the meta domain with the certificate thumbprint each one uses.
    /// </summary>
    public class CertificateForSAMLconfigChangeViewModel : LccPageViewModelBase
    {
        private bool _isLoading;

        public CertificateForSAMLconfigChangeViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            FederationProfiles = new ConcurrentObservableCollection<CertificateForSAMLconfigChange>();
        }

        public override string Name => "CertificateForSAMLconfigChange";

        public ConcurrentObservableCollection<CertificateForSAMLconfigChange> FederationProfiles { get; }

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

        public ICommand RefreshCommand => CreateCommand(p => OnShow(), p => !IsLoading);

        public override void OnShow()
        {
            Task.Factory.StartNew(LoadFederationProfiles).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void LoadFederationProfiles()
        {
            CloseAllNotifications();
            IsLoading = true;
            try
            {
                FederationProfiles.Clear();
                foreach (var profile in ApplicationViewModel.GatewayFactory.GetThumbprintForSAMLConfigGateway().GetFederationProfilesForCurrentDomain(MetaDomainId))
                {
                    FederationProfiles.Add(profile);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteError(ex, "{0}", ex.Message);
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToLoadFederationProfiles"), false);
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}

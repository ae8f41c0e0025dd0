/*
 * Loads the meta domain's federation profiles through the SAML-config thumbprint gateway, and
 * writes one thumbprint to every profile the user checks. Loading and changing run as background
 * tasks; while they run, IsLoading shows the wait cursor and disables both commands. A change is
 * validated first, then sent in one gateway call with all checked profile names. On success it is
 * followed by a reload, which replaces the list and so clears the check marks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// Lists the SAML federation profiles of the meta domain with the certificate thumbprint each one uses, and sets
    /// the thumbprint the user gives on the checked profiles.
    /// </summary>
    public class CertificateForSAMLconfigChangeViewModel : LccPageViewModelBase
    {
        private bool _isLoading;
        private string _certificateThumbprint;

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

        /// <summary>
        /// Raises PropertyChanged only when the text actually changes.
        /// </summary>
        public string CertificateThumbprint
        {
            get { return _certificateThumbprint; }
            set
            {
                if (_certificateThumbprint != value)
                {
                    _certificateThumbprint = value;
                    RaisePropertyChanged();
                }
            }
        }

        public ICommand RefreshCommand => CreateCommand(p => OnShow(), p => !IsLoading);

        /// <summary>
        /// Enabled whenever no work is running; the checks for a profile and a thumbprint happen
        /// inside ChangeCertificate.
        /// </summary>
        public ICommand ChangeCertificateCommand => CreateCommand(
            p => Task.Factory.StartNew(ChangeCertificate).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted),
            p => !IsLoading);

        public override void OnShow()
        {
            Task.Factory.StartNew(LoadFederationProfiles).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void ChangeCertificate()
        {
            CloseAllNotifications();
            var profileNames = FederationProfiles.Where(f => f.CheckChangeCertificate).Select(f => f.Name).ToList();
            // Checked before the thumbprint, so when neither is given only the missing-profile
            // error is shown. Both checks return before IsLoading is set or the gateway is called.
            if (profileNames.Count == 0)
            {
                AddNotification(NotificationType.Error, ResourceHandler.GetString("NoFederationProfileChecked"), false);
                return;
            }
            // Whitespace alone counts as missing; a given thumbprint is passed on as typed,
            // without trimming.
            if (string.IsNullOrWhiteSpace(CertificateThumbprint))
            {
                AddNotification(NotificationType.Error, ResourceHandler.GetString("NoCertificateThumbprintGiven"), false);
                return;
            }

            IsLoading = true;
            try
            {
                ApplicationViewModel.GatewayFactory.GetThumbprintForSAMLConfigGateway().ChangeCertificateThumbprint(profileNames, CertificateThumbprint);
            }
            catch (Exception ex)
            {
                EventLog.WriteError(ex, "{0}", ex.Message);
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToChangeFederationProfileCertificate"), false);
                // The return skips the reload, so the user's check marks and the error stay
                // visible; finally still resets IsLoading.
                return;
            }
            finally
            {
                IsLoading = false;
            }
            // Reached only when the change threw nothing; LoadFederationProfiles closes the
            // notifications and clears the list first.
            LoadFederationProfiles();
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

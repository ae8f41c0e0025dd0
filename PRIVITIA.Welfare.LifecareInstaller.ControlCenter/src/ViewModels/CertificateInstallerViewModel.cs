/*
 * Lets the user pick a product defined in the system-domain configuration and a certificate from
 * the local machine's personal store, then asks CertificateMmcHelper to grant each of that
 * product's application pools a permission on the certificate. When the page is shown, a
 * background task rebuilds the product list and reads every store certificate into a master list.
 * Choosing a product copies the master entries whose issuer matches the product's filter into the
 * bound list and shows its pool names. Configuring also runs on a background task and turns each
 * pool's result into its own notification. The master list is the only source for the bound list,
 * so the bound list is empty until a product is chosen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Input;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.ClientCertInstallerLibrary;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    public class CertificateInstallerViewModel : LccPageViewModelBase
    {
        /// <summary>
        /// Flattened copy of one store certificate for binding; the dates are eight-digit
        /// year-month-day strings, and Certificate keeps the original object for the issuer filter
        /// and the permission change.
        /// </summary>
        public class CertificateHolder
        {
            public string Subject { get; set; }            
            public string IssuedTo { get; set; }
            public string Issuer { get; set; }
            public string SerialNo { get; set; }            
            public string ValidFrom { get; set; }
            public string ValidTo { get; set; }
            public string Thumbprint { get; set; }

            public X509Certificate2 Certificate { get; set; }
        }

        /// <summary>
        /// One configured product; AppPoolList comes from a comma-separated setting, and a null or
        /// empty FilterIssuer means no certificate filtering.
        /// </summary>
        public class ProductHolder
        {
            public string Name { get; set; }        
            public string[] AppPoolList { get; set; }
            public string FilterIssuer { get; set; }            
        }
        
        /// <summary>
        /// Bound list shown to the user, cleared and refilled from _originalCertificateList
        /// whenever Product changes.
        /// </summary>
        private readonly ConcurrentObservableCollection<CertificateHolder> _installedCertificatesList;
        private readonly ConcurrentObservableCollection<ProductHolder> _productsList;
        private bool _isLoadingCertificates;        
        private CertificateHolder _certificate;
        private ProductHolder _product;
        private string _appDomainText;
        private bool _isConfigureCertificate;
        /// <summary>
        /// Every certificate read from the store on the last load, kept so that changing the
        /// product can filter again without reopening the store.
        /// </summary>
        private readonly List<CertificateHolder> _originalCertificateList;

        public override string Name { get { return "CertificateInstaller"; } }

        public CertificateInstallerViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            _installedCertificatesList = new ConcurrentObservableCollection<CertificateHolder>();
            _productsList = new ConcurrentObservableCollection<ProductHolder>();
            _originalCertificateList = new List<CertificateHolder>();
        }

        public override void OnShow()
        {
            // Loading runs off the UI thread; only a faulted task reaches OnTaskException, and
            // every OnShow reloads from scratch.
            Task.Factory.StartNew(LoadCertificates).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Public read-only alias for the loading flag, declared as depending on
        /// IsLoadingCertificates.
        /// </summary>
        [DependsOnProperty("IsLoadingCertificates")]
        public bool IsLoading
        {
            get { return IsLoadingCertificates; }
        }

        private bool IsLoadingCertificates
        {
            get { return _isLoadingCertificates; }
            set
            {                
                if (_isLoadingCertificates != value)
                {
                    _isLoadingCertificates = value;
                    // Passes the wait cursor while loading and null once it ends.
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged("IsLoadingCertificates");
                }
            }
        }

        public string AppDomainText
        {
            get { return _appDomainText; }
            set
            {             
                if (value != _appDomainText)
                {                    
                    _appDomainText = value;
                    RaisePropertyChanged("AppDomainText");
                }
            }
        }

        [DependsOnProperty("Certificate", "Product")]
        public bool ButtonEnabled
        {
            // The configure button needs both a selected certificate and a selected product, since
            // ConfigureCertificate dereferences both.
            get { return _certificate != null && _product != null; }          
        }

        [DependsOnProperty("Certificate")]
        public string CertThumbprint
        {
            // The detail getters return empty strings when no certificate is selected, so bound
            // fields show blank instead of null.
            get { return _certificate == null ? "" : _certificate.Thumbprint; }
        }

        [DependsOnProperty("Certificate")]
        public string CertSubject
        {
            get { return _certificate == null ? "" : _certificate.Subject; }
        }

        [DependsOnProperty("Certificate")]
        public string CertIssuedTo
        {
            get { return _certificate == null ? "" : _certificate.IssuedTo; }
        }

        [DependsOnProperty("Certificate")]
        public string CertIssuer
        {
            get { return _certificate == null ? "" : _certificate.Issuer; }
        }

        [DependsOnProperty("Certificate")]
        public string CertSerialNo
        {
            get { return _certificate == null ? "" : _certificate.SerialNo; }
        }

        [DependsOnProperty("Certificate")]
        public string CertValidFrom
        {
            get { return _certificate == null ? "" : _certificate.ValidFrom; }
        }

        [DependsOnProperty("Certificate")]
        public string CertValidTo
        {
            get { return _certificate == null ? "" : _certificate.ValidTo; }
        }
                
        private void LoadCertificates()
        {
            // All three lists are cleared before reloading so that a repeated OnShow does not
            // duplicate entries; both loaders catch their own exceptions, so the flag is reset
            // afterwards.
            IsLoadingCertificates = true;
            _productsList.Clear();
            _originalCertificateList.Clear();
            _installedCertificatesList.Clear();
            LoadProductSettingsFromMeta();
            LoadInstalledCertificates();
            IsLoadingCertificates = false;
        }

        private void LoadProductSettingsFromMeta()
        {
            try
            {
                ConfigurationReader reader = ConfigurationManager.GetReader(ConfigurationManager.SystemDomainId);
                // A missing key leaves the product list empty without any notification.
                if (reader.ContainsKey("CertificateInstaller.Products"))
                {                    
                    foreach (IConfigurationItem item in (IEnumerable<IConfigurationItem>)reader["CertificateInstaller.Products"])
                    {                        
                        string name = GetValue(item, "Name");
                        string apppoolstring = GetValue(item, "AppPools");
                        string filterissuer = GetValue(item, "FilterIssuer");

                        // Name and AppPools are both required and an item lacking either is
                        // skipped; FilterIssuer may stay null.
                        if (name != null && apppoolstring != null)
                        {
                            ProductHolder ph = new ProductHolder() { Name = name, AppPoolList = SplitApppools(apppoolstring), FilterIssuer = filterissuer };
                            _productsList.Add(ph);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                string message = ResourceHandler.GetString("FailedToChangePublicAddresses");
                EventLog.WriteError(exception, "{0}", new object[] { message + " " + exception.Message });
                AddNotification(NotificationType.Error, message, false);
            }
        }

        private string[] SplitApppools(string apppools)
        {
            // Each entry is trimmed, so "PoolA, PoolB" gives "PoolA" and "PoolB"; empty entries
            // are kept, so "a,,b" yields three items.
            string[] apppoolarray = apppools.Split(',');
            for (int n = 0; n < apppoolarray.Length; n++)
            {
                apppoolarray[n] = apppoolarray[n].Trim();
            }
            return apppoolarray;
        }

        private string GetValue(IConfigurationItem item, string configkey)
        {
            // Takes the first child whose Name equals the key exactly (case-sensitive) and returns
            // null when there is none, which callers treat as absent.
            var result = item.Items.FirstOrDefault(x => x.Name == configkey);          
            if (result != null)
                return result.GetString();

            return null;
        }

        private void LoadInstalledCertificates()
        {
            try
            {
                using (X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
                {
                    // The store is opened read-only and every certificate is taken, with no
                    // filtering by validity dates here.
                    store.Open(OpenFlags.ReadOnly);
                    foreach (X509Certificate2 cert in store.Certificates)
                    {
                        CertificateHolder ch = new CertificateHolder();
                        ch.Subject = cert.Subject;
                        ch.Issuer = cert.Issuer;
                        ch.SerialNo = cert.SerialNumber;
                        ch.ValidFrom = cert.NotBefore.ToString("yyyyMMdd");
                        ch.ValidTo = cert.NotAfter.ToString("yyyyMMdd");
                        ch.Thumbprint = cert.Thumbprint;
                        ch.IssuedTo = GetCommonName(cert);
                        ch.Certificate = cert;
                        _originalCertificateList.Add(ch);                      
                    }
                }                
            }
            catch (Exception exception)
            {
                EventLog.WriteError(exception, "{0}", new object[] { exception.Message });
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToLoadInstalledCertificateList"), false);
            }
        }

        /// <summary>
        /// Splits the subject on ',' and '+', trims each part and returns the text after the first
        /// part starting with "CN="; "CN=Web01, O=Org" gives "Web01", and a subject without CN
        /// gives "".
        /// </summary>
        private string GetCommonName(X509Certificate2 cert)
        {
            string[] split = cert.Subject.Split(new char[] { ',', '+' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in split)
            {
                if (s.Trim().StartsWith("CN="))
                {
                    return s.Trim().Substring(3);
                }
            }
            return "";
        }

        public CertificateHolder Certificate
        {
            get { return _certificate; }
            set
            {
                // The comparison is by reference, so only selecting a different holder object
                // raises the change.
                if (value != _certificate)
                {
                    _certificate = value;
                    RaisePropertyChanged("Certificate");
                }
            }
        }

        public ProductHolder Product
        {
            get { return _product; }
            set
            {
                if (value != _product)
                {
                    _product = value;
                    // Pool text and the filtered certificate list are rebuilt before Product is
                    // raised, so dependent bindings see the new lists.
                    SetAppDomainText();
                    SetSelectableCertificates();
                    RaisePropertyChanged("Product");
                }
            }
        }

        private void SetSelectableCertificates()
        {
            _installedCertificatesList.Clear();
            if (string.IsNullOrEmpty(_product.FilterIssuer))
            {
                foreach (var cert in _originalCertificateList)
                {
                    _installedCertificatesList.Add(cert);
                }
            }
            else
            {
                // The match is a case-insensitive substring test on the issuer's distinguished
                // name: a filter "ca" upper-cases to "CA" and matches an issuer "CN=Example CA".
                string filterissuer = _product.FilterIssuer.ToUpper();
                foreach (var cert in _originalCertificateList)
                {
                    string issuer = cert.Certificate.IssuerName.Name;
                    if (issuer != null && issuer.ToUpper().Contains(filterissuer))
                    {
                        _installedCertificatesList.Add(cert);
                    }
                }
            }            
        }

        public void SetAppDomainText()
        {
            // One pool name per line for display.
            AppDomainText = string.Join("\n", _product.AppPoolList);
        }
        
        public ConcurrentObservableCollection<CertificateHolder> InstalledCertificateList
        {
            get { return _installedCertificatesList; }
        }

        public ConcurrentObservableCollection<ProductHolder> ProductList
        {
            get { return _productsList; }
        }

        public ICommand ConfigureCertificateCommand
        {
            // A new command is created on each read and has no can-execute check; enabling depends
            // on the view's binding to ButtonEnabled.
            get { return CreateCommand(param => ThreadedConfigureCertificate(), null); }
        }
        
        public ICommand ShowDetailsCommand
        {
            // Opens the details of the selected certificate by thumbprint.
            get { return CreateCommand(p => SiteCertificateHandler.ShowDetails(_certificate.Thumbprint), null); }
        }
            
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exceptions are handled.")]
        [SuppressMessage("Microsoft.IDisposableAnalyzers.Correctness", "IDISP004:Don't ignore created IDisposable.", Justification = "Does not like the using statement.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Checking for Validaty in handler.")]
        private void ThreadedConfigureCertificate()
        {
            // Runs the permission changes off the UI thread; only a faulted task is passed to
            // OnTaskException.
            Task.Factory.StartNew(ConfigureCertificate).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        public bool IsConfigureCertificate
        {
            get { return _isConfigureCertificate; }
            set
            {
                if (_isConfigureCertificate == value)
                {
                    return;
                }
                _isConfigureCertificate = value;
                SetCursorType(value ? Cursors.Wait : null);
                RaisePropertyChanged("IsConfigureCertificate");
            }
        }
        
        private void ConfigureCertificate()
        {
            // Earlier notifications are closed so that only this run's results remain visible.
            CloseAllNotifications();
            IsConfigureCertificate = true;

            CertificateResult result = new CertificateResult();
            result.Name = _certificate.Certificate.Subject;
            result.Thumbprint = _certificate.Thumbprint;

            // One permission request per pool, in configuration order, each collected into
            // result.AppPoolResult.
            foreach (string apppool in _product.AppPoolList)
            {
                AppPoolResult appPoolResult = AddPermission(apppool, Permission.ACCESS_SSS_WEB_CERT);
                result.AppPoolResult.Add(appPoolResult);
            }

            List<CertificateInstallerResult> appPoolResultStringList = new List<CertificateInstallerResult>();
            foreach(AppPoolResult appPoolResult in result.AppPoolResult)
            {
                // CertificateInstallerHelper.GetResult turns each pool result into a status and a
                // message.
                appPoolResultStringList.Add(CertificateInstallerHelper.GetResult(appPoolResult));
            }

            foreach (CertificateInstallerResult item in appPoolResultStringList)
            {
                // Success maps to a success notification, Warning to a warning notification, and
                // any other status to an error.
                NotificationType type = item.Result == AppPoolInstallResult.Success ? NotificationType.Success : (item.Result == AppPoolInstallResult.Warning ? NotificationType.Warning : NotificationType.Error);
                AddNotification(type, item.Message, false);
            }
            IsConfigureCertificate = false;
        }

        private AppPoolResult AddPermission(string user, Permission permission)
        {
            var helper = new CertificateMmcHelper();
            // A new helper is created for every pool; it receives the store certificate object,
            // not the flattened holder.
            return helper.AddPermission(_certificate.Certificate, user, permission);            
        }                
    }
}

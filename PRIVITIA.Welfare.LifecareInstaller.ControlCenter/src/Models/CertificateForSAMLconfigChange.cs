/*
 * Describes one certificate entry whose change the user can tick, carrying its name, thumbprint,
 * default profile and allowed domains as plain values.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    public class CertificateForSAMLconfigChange : ObservableObject
    {
        public string Name { get; set; }
        
        public string CertificateThumbprint { get; set; }
        
        public string DefaultProfile { get; set; }
        
        public string AllowedOnDomains { get; set; }
        public bool _checkChangeCertificate;
        /// <summary>
        /// Only this flag raises PropertyChanged, and only on a real change; the four string
        /// properties notify nothing when edited.
        /// </summary>
        public bool CheckChangeCertificate
        {
            get { return _checkChangeCertificate; }
            set
            {
                if (_checkChangeCertificate != value)
                {
                    _checkChangeCertificate = value;
                    RaisePropertyChanged("CheckChangeCertificate");
                }
            }
        }
    }
}

/*
 * Carries the application, core, intranet and web base addresses and a trusted identity-provider
 * address. Only the trust flag notifies bindings when it changes.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

    public class AccessDnsService : ObservableObject 
    {
        public string ApplicationBase { get; set; }

        public string CoreBase { get; set; }

        public string IntranetBase { get; set; }

        public string WebBase { get; set; }

        public string TrustedIDPaddress { get; set; }

        private bool _trusted = false;
        public bool CheckTrustedIDP
        {
            get
            {
                return _trusted;
            }
            set
            {
                // Skips the notification when the value is unchanged, so assigning the same value
                // again fires nothing.
                if (_trusted != value )
                {
                    _trusted = value;
                    RaisePropertyChanged("CheckTrustedIDP");
                }
            }
        }
    }
}

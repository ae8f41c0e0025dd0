/*
 * Holds the administrator credentials for the core install, where login and role are fixed and
 * only the password is entered by the user. Validation runs through the error indexer, which
 * returns a message for a missing password and null otherwise, and IsValid asks whether Password
 * passes that check.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    /// <summary>
    /// Installer configuration settings
    /// </summary>
    public class CoreConfiguration : ObservableErrorObject
    {
        /// <summary>
        /// Apollo Core administrator (Symplified) login
        /// </summary>
        public string Login => "tssadm";

        private string _password;
        /// <summary>
        /// Apollo Core administrator (Symplified) password
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                if (value != _password)
                {
                    _password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// Apollo Core administrator (Symplified) role
        /// </summary>
        public string Role => "SysRole";

        #region VALIDATION

        /// <summary>
        /// The attribute links IsValid to Password, the only property the indexer checks.
        /// </summary>
        [DependsOnProperty("Password")]
        public bool IsValid => IsValidProperty("Password");

        public override string this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    // Both null and empty count as missing, but a password made only of spaces
                    // passes.
                    case "Password":
                        return string.IsNullOrEmpty(Password) ? "Required field" : null;
                    default:
                        return null;
                }
            }
        }

        #endregion
    }
}

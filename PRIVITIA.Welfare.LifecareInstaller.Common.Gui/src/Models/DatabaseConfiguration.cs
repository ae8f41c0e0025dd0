/*
 * The database server an installation logs in to: the server instance and the login and password of
 * the installing user. MssqlConnectionRule checks that the server takes them.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models
{
    /// <summary>
    /// Each setter ignores a value equal to the current one, so a change notice is raised only on a
    /// real change.
    /// </summary>
    public class DatabaseConfiguration : ObservableErrorObject
    {
        private string _serverInstance;
        private string _login;
        private string _password;

        public string ServerInstance
        {
            get => _serverInstance;
            set
            {
                if (_serverInstance == value) return;
                _serverInstance = value;
                RaisePropertyChanged(nameof(ServerInstance));
            }
        }

        public string Login
        {
            get => _login;
            set
            {
                if (_login == value) return;
                _login = value;
                RaisePropertyChanged(nameof(Login));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if (_password == value) return;
                _password = value;
                RaisePropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// IsValid is true only when IsValidProperty holds for all three properties the indexer
        /// checks; the attribute names those properties as its inputs.
        /// </summary>
        [DependsOnProperty(nameof(ServerInstance), nameof(Login), nameof(Password))]
        public bool IsValid => IsValidProperty(nameof(ServerInstance)) && IsValidProperty(nameof(Login)) && IsValidProperty(nameof(Password));

        /// <summary>
        /// Returns the error text for a property, or null when it has none; properties other than
        /// these three never have one.
        /// </summary>
        public override string this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case nameof(ServerInstance):
                        return string.IsNullOrWhiteSpace(ServerInstance) ? "Required field" : null;
                    case nameof(Login):
                        return string.IsNullOrWhiteSpace(Login) ? "Required field" : null;
                    // Password uses IsNullOrEmpty, not IsNullOrWhiteSpace as the other two do, so
                    // a password of spaces such as "  " passes while a server name of spaces
                    // fails.
                    case nameof(Password):
                        return string.IsNullOrEmpty(Password) ? "Required field" : null;
                    default:
                        return null;
                }
            }
        }
    }
}

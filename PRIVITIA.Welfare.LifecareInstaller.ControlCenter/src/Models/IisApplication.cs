/*
 * Describes one IIS application for a bindable list: its name, whether it can be moved, its
 * desired location, its source and the roles it is installed on. InstalledInDesiredLocation checks
 * the desired Location against the role names found in InstalledRoles. Every setter notifies only
 * when the value changes.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    /// <summary>
    /// IIS application
    /// </summary>
    public class IisApplication: ObservableObject
    {
        public IisApplication()
        {
            Name = string.Empty;
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        private bool _movable;
        public bool Movable
        {
            get { return _movable; }
            set
            {
                if (_movable != value)
                {
                    _movable = value;
                    RaisePropertyChanged("Movable");
                }
            }
        }

        private IisApplicationLocation _location;

        public IisApplicationLocation Location
        {
            get { return _location; }
            set
            {
                if (_location != value)
                {
                    _location = value;
                    RaisePropertyChanged("Location");
                }
            }
        }

        private string _source;

        /// <summary>
        /// Source of the IIS application
        /// </summary>
        public string Source
        {
            get { return _source; }
            set
            {
                if(_source != value)
                {
                    _source = value;
                    RaisePropertyChanged("Source");
                }
            }
        }

        private string _installedRoles;

        /// <summary>
        /// Where the IIS application is actually installed
        /// </summary>
        public string InstalledRoles
        {
            get { return _installedRoles; }
            set
            {
                if (_installedRoles != value)
                {
                    _installedRoles = value;
                    RaisePropertyChanged("InstalledRoles");
                }
            }
        }

        /// <summary>
        /// Matching works on substrings of InstalledRoles. If it contains both "Web" and
        /// "Intranet", Location must be WebServerAndIntranetServer; if it contains just one of
        /// them, Location must be the matching single-server value; if it contains neither,
        /// Location must be NotInstalled. For example, "WebServer" expects WebServer and an empty
        /// string expects NotInstalled.
        /// </summary>
        public bool InstalledInDesiredLocation
        {
            get
            {
                // None matches whatever is installed; for any other Location, InstalledRoles must
                // not be null, because Contains is called on it.
                if (Location == IisApplicationLocation.None)
                {
                    return true;
                }
                if (InstalledRoles.Contains("Web") && InstalledRoles.Contains("Intranet"))
                {
                    return Location == IisApplicationLocation.WebServerAndIntranetServer;
                }
                else if (InstalledRoles.Contains("Web"))
                {
                    return Location == IisApplicationLocation.WebServer;
                }
                else if (InstalledRoles.Contains("Intranet"))
                {
                    return Location == IisApplicationLocation.IntranetServer;
                }
                return Location == IisApplicationLocation.NotInstalled;
            }
        }
    }
}

/*
 * Represents one directory entry in a bindable list, with a path and a flag; both setters raise
 * PropertyChanged only when the value actually changes.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    /// <summary>
    /// Represents a directory.
    /// </summary>
    public class SiteDirectory : ObservableObject
    {
        private string _path;
        /// <summary>
        /// Represents the path.
        /// </summary>
        public string Path
        {
            get { return _path; }
            set
            {
                if (value != _path)
                {
                    _path = value;
                    RaisePropertyChanged("Path");
                }
            }
        }

        /// <summary>
        /// The flag starts false, so a new directory stays unmarked until it is set, and the
        /// comparison keeps a write of the same value from notifying.
        /// </summary>
        private bool _set;
        /// <summary>
        /// True(set) if always included in the export.
        /// </summary>
        public bool Set
        {
            get { return _set; }
            set
            {
                if (value != _set)
                {
                    _set = value;
                    RaisePropertyChanged("Set");
                }
            }
        }
    }
}

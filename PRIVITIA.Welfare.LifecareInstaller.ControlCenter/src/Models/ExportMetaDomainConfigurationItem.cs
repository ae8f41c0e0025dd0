using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    /// <summary>
    /// A meta domain item for the auto-syncronization export.
    /// </summary>
    public class ExportMetaDomainConfigurationItem : ObservableObject
    {
        private string _name;
        private string _friendlyName;
        private string _description;
        private bool _value;

        
        /// <summary>
        /// The internal name of the map key.
        /// </summary>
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

        /// <summary>
        /// The user friendly name of the map key.
        /// </summary>
        public string FriendlyName
        {
            get { return _friendlyName; }
            set
            {
                if (_friendlyName != value)
                {
                    _friendlyName = value;
                    RaisePropertyChanged("FriendlyName");
                }
            }
        }

        /// <summary>
        /// The description of the map key.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// The value of the map key. If true the map key will be included during export.
        /// </summary>
        public bool Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Programmatic contructor for adding export items.
        /// </summary>
        /// <param name="name">Internal map key name.</param>
        /// <param name="friendlyName">User friendly name</param>
        /// <param name="description">Description of what the key represents</param>
        /// <param name="value">If true it will be included during the export.</param>
        public ExportMetaDomainConfigurationItem(string name, string friendlyName, string description, bool value)
        {
            Name = name;
            FriendlyName = friendlyName;
            Description = description;
            Value = value;
        }
    }
}

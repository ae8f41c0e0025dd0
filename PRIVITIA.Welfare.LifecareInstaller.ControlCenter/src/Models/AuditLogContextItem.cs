using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    /// <summary>
    /// An item in the audit log context list
    /// </summary>
    public class AuditLogContextItem : ObservableObject
    {
        private string _key;
        private string _value;
        
        /// <summary>
        /// The name of the context key.
        /// </summary>
        public string Key
        {
            get { return _key; }
            set
            {
                if (value != _key)
                {
                    _key = value;
                    RaisePropertyChanged("Key");
                }
            }
        }

        /// <summary>
        /// The value for the context item.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                if (value != _value)
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Contructor should be used for programmatically adding a context item.
        /// </summary>
        /// <param name="key">The key name of the context item</param>
        /// <param name="value">The value of the context item</param>
        public AuditLogContextItem(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}

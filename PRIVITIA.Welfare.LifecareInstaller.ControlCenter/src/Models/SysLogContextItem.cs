/*
 * Holds one observable key/value pair from a log entry's context; each setter raises
 * PropertyChanged with the property's name only when the new value differs from the stored one.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    public class SysLogContextItem : ObservableObject
    {
        string _key;
        string _value;

        /// <summary>
        /// Assigns through the property setters, so the change checks also run at construction.
        /// </summary>
        public SysLogContextItem(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }

        public string Key
        {
            get { return this._key; }
            set
            {
                // String != compares values ordinally, so setting an equal string raises no
                // notification.
                if (value != this._key)
                {
                    this._key = value;
                    RaisePropertyChanged("Key");
                }
            }
        }

        public string Value
        {
            get { return this._value; }
            set
            {
                if (value != this._value)
                {
                    this._value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }
    }
}

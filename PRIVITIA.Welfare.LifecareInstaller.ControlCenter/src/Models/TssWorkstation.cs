/*
 * Observable model of a workstation entry with a name and an added flag; each setter raises
 * PropertyChanged only when the value changes.
 */
using System.Runtime.CompilerServices;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    public class TssWorkstation : ObservableObject
    {
        string _name;
        bool _added;

        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Starts false, so assigning false to a new instance raises no notification.
        /// </summary>
        public bool Added
        {
            get { return _added; }
            set
            {
                if (value != _added)
                {
                    _added = value;
                    RaisePropertyChanged("Added");
                }
            }
        }
    }
}

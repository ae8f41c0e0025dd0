/*
 * One subsystem of a domain (population, family care, ...): whether it is chosen, and whether the
 * core (the control center's installation parameters) has it enabled, which a server that is not the
 * control center needs before it may enable it.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models
{
    public class SubSystemConfiguration : ObservableObject
    {
        private bool _enabled;
        private bool _enabledFromCore;

        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                RaisePropertyChanged(nameof(Enabled));
            }
        }

        public bool EnabledFromCore
        {
            get => _enabledFromCore;
            set
            {
                if (_enabledFromCore == value) return;
                _enabledFromCore = value;
                RaisePropertyChanged(nameof(EnabledFromCore));
            }
        }
    }
}

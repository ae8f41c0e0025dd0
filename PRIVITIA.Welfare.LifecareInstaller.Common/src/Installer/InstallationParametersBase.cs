/*
 * Holds installer settings shared by derived parameter classes: an optional single domain and five
 * hide flags, all false after construction. Callers set the flags together through HideSubSystems,
 * and derived classes ask per SubSystem value through IsSubSystemHidden.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public abstract class InstallationParametersBase
    {
        /// <summary>
        /// Stays null until SetSingleDomain is called, and is stored without checks.
        /// </summary>
        private string _singleDomain;
        private bool _hidePopulation;
        private bool _hideFamilyCare;
        private bool _hideEducation;
        private bool _hideElderlyCare;
        private bool _hideEcPlanning;

        protected InstallationParametersBase()
        {
            _hidePopulation = false;
            _hideFamilyCare = false;
            _hideEducation = false;
            _hideElderlyCare = false;
            _hideEcPlanning = false;
        }

        public string GetSingleDomain()
        {
            return _singleDomain;
        }

        public void SetSingleDomain(string domain)
        {
            _singleDomain = domain;
        }

        /// <summary>
        /// Overwrites all five flags, so callers must pass every flag, not only those that change.
        /// </summary>
        public void HideSubSystems(bool hidePopulation, bool hideFamilyCare, bool hideEducation, bool hideElderlyCare, bool hideEcPlanning)
        {
            _hidePopulation = hidePopulation;
            _hideFamilyCare = hideFamilyCare;
            _hideEducation = hideEducation;
            _hideElderlyCare = hideElderlyCare;
            _hideEcPlanning = hideEcPlanning;
        }

        protected bool IsSubSystemHidden(SubSystem subSystem)
        {
            switch (subSystem)
            {
                // KIR and KAR both follow the population flag.
                case SubSystem.KIR:
                case SubSystem.KAR:
                    return _hidePopulation;
                case SubSystem.IFO:
                    return _hideFamilyCare;
                case SubSystem.BOU:
                    return _hideEducation;
                case SubSystem.VOO:
                    return _hideElderlyCare;
                // Hidden only when both flags are true, so hiding family care alone leaves FTB
                // visible.
                case SubSystem.FTB:
                    return _hideFamilyCare && _hideElderlyCare;
                case SubSystem.EcPlanning:
                    return _hideEcPlanning;
                // Any other value is never hidden.
                default:
                    return false;
            }
        }
    }
}

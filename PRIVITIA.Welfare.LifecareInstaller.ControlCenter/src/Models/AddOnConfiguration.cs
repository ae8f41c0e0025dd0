/*
 * Holds the choices for an add-on install as a bindable model: a target folder, five add-on flags,
 * and nested core and database settings. Each setter raises a change notification only when the
 * value differs, so bound views refresh only on real edits. The constructor builds both nested
 * configurations up front, which IsValid relies on, and presets the database login. Validity comes
 * entirely from the two nested objects; neither the target folder nor the add-on flags take part
 * in it.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    /// <summary>
    /// Installer configuration settings
    /// </summary>
    public class AddOnConfiguration : ObservableObject
    {
        public AddOnConfiguration()
        {
            // Both nested objects are created here so IsValid never meets a null; assigning null
            // to either through its public setter would make IsValid throw.
            CoreConfiguration = new CoreConfiguration();
            // Only the login is preset here; every other database setting keeps whatever default
            // its own class gives it.
            DatabaseConfiguration = new Common.Gui.Models.DatabaseConfiguration
            {
                Login = "lcinstall"
            };

            // Default values for add-ons to be installed
            _enablePopulation = false;
            _enableFamilyCare = false;
            _enableEducation = false;
            _enableElderlyCare = false;
            _enableEcPlanning = false;
        }

        /// <summary>
        /// Apollo Core configuration
        /// </summary>
        public CoreConfiguration CoreConfiguration { get; set; }

        /// <summary>
        /// Database configuration
        /// </summary>
        public Common.Gui.Models.DatabaseConfiguration DatabaseConfiguration { get; set; }

        #region TARGET FOLDER FOR INSTALLING ADD-ON

        private string _targetDir;
        /// <summary>
        /// Path on disk of the target folder for the add-on.
        /// </summary>
        public string TargetDir
        {
            get { return _targetDir; }
            set
            {
                // The equality check stops a repeated assignment of the same path from raising
                // PropertyChanged; every other setter in this class uses the same pattern.
                if (_targetDir != value)
                {
                    _targetDir = value;
                    RaisePropertyChanged("TargetDir");
                }
            }
        }

        #endregion

        #region CHECK ADD-ON TO INSTALL

        private bool _enablePopulation;
        public bool EnablePopulation
        {
            get { return _enablePopulation; }
            set
            {
                if (_enablePopulation != value)
                {
                    _enablePopulation = value;
                    RaisePropertyChanged("EnablePopulation");
                }
            }
        }

        private bool _enableFamilyCare;
        public bool EnableFamilyCare
        {
            get { return _enableFamilyCare; }
            set
            {
                if (_enableFamilyCare != value)
                {
                    _enableFamilyCare = value;
                    RaisePropertyChanged("EnableFamilyCare");
                }
            }
        }

        private bool _enableEducation;
        public bool EnableEducation
        {
            get { return _enableEducation; }
            set
            {
                if (_enableEducation != value)
                {
                    _enableEducation = value;
                    RaisePropertyChanged("EnableEducation");
                }
            }
        }

        private bool _enableElderlyCare;
        public bool EnableElderlyCare
        {
            get { return _enableElderlyCare; }
            set
            {
                if (_enableElderlyCare != value)
                {
                    _enableElderlyCare = value;
                    RaisePropertyChanged("EnableElderlyCare");
                }
            }
        }

        private bool _enableEcPlanning;
        public bool EnableEcPlanning
        {
            get { return _enableEcPlanning; }
            set
            {
                if (_enableEcPlanning != value)
                {
                    _enableEcPlanning = value;
                    RaisePropertyChanged("EnableEcPlanning");
                }
            }
        }

        #endregion

        #region VALIDATION

        /// <summary>
        /// True only when both nested configurations report valid, so an empty TargetDir or no
        /// selected add-on still counts as valid. This is a computed property with no
        /// DependsOnProperty link here, so a change inside a nested object raises no notification
        /// for IsValid on this class.
        /// </summary>
        public bool IsValid => CoreConfiguration.IsValid && 
                               DatabaseConfiguration.IsValid;

        #endregion
    }
}

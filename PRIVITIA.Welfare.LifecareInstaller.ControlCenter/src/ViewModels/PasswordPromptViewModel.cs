/*
 * Prompt page that shows a message and collects a password through a bound property. When the
 * command fires, it passes the password to the caller's IPromptCallbacks and then clears the
 * application's prompt view model. OnShow flashes the application window to draw attention.
 */
using System.Windows.Input;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    public class PasswordPromptViewModel : LccPageViewModelBase
    {           
        private readonly IPromptCallbacks _callbacks;      
      
        private string _message;
        private string _password;

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    RaisePropertyChanged("Message");
                }
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }

        public override string Name
        {
            get { return "PasswordPrompt"; }
        }

        public PasswordPromptViewModel(ApplicationViewModel applicationViewModel, IPromptCallbacks callbacks, string message) : base(applicationViewModel)
        {
            _callbacks = callbacks;        
            // Set on the field directly, so construction raises no change notification.
            _message = message;
        }

        public override void OnShow()
        {
            FlashApplicationWindow();
        }

        public ICommand SetPromptResultCommand
        {
            get { return CreateCommand(p => SetPromptResult()); }
        }

        /// <summary>
        /// The callback receives Password as it stands, which is null if nothing was entered. The
        /// prompt is cleared only after the callback returns, so an exception in the callback
        /// leaves the prompt showing.
        /// </summary>
        public void SetPromptResult()
        {
            _callbacks.SetPromptResult(Password);
            ApplicationViewModel.ChangePromptViewModel(null);            
        }
    }

}

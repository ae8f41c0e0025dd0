/*
 * Base view model for an installer window that shows one page at a time, with an optional prompt
 * on top. Subclasses register pages with AddViewModel and switch between them by instance or by
 * name, either directly or through ChangePageCommand. Each switch clears the prompt and then calls
 * OnShow on the new page. Changes to the current page and the current prompt both raise
 * PropertyChanged so the view can rebind. OnTaskException logs a faulted task's error, shows it in
 * a message box and ends the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.OS;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.ViewModels
{
    public abstract class ApplicationViewModelBase : ObservableObject
    {
        private readonly CommandHandler _commandHandler;
        private IPageViewModel _currentPageViewModel;
        private IPageViewModel _currentPromptViewModel;
        private List<IPageViewModel> _pageViewModels;

        public InstallerRegistry Registry { get; }
        public IResourceHandler ResourceHandler { get; }
        public IEventLog EventLog { get; }
        
        protected ApplicationViewModelBase(InstallerRegistry registry, IResourceHandler resourceHandler = null, IEventLog eventLog = null)
        {
            _commandHandler = new CommandHandler();
            Registry = registry;
            ResourceHandler = resourceHandler ?? new ResourceHandler();
            EventLog = eventLog ?? new EventLog();
        }

        /// <summary>
        /// Expression-bodied, so each read builds a new command. The parameter is a page name, and
        /// the command can run only when a registered page has that name.
        /// </summary>
        public ICommand ChangePageCommand => CreateCommand(
            p =>
            {
                ChangeViewModel(p.ToString());
            },
            p => p != null && PageViewModels.Any(vm => vm.Name == p.ToString()));

        /// <summary>
        /// Created on first use, so the list is never null.
        /// </summary>
        protected List<IPageViewModel> PageViewModels => _pageViewModels ?? (_pageViewModels = new List<IPageViewModel>());

        public IPageViewModel CurrentPageViewModel
        {
            get => _currentPageViewModel;

            set
            {
                // Assigning the same instance raises no notification, although ChangeViewModel
                // still calls OnShow on it again.
                if (_currentPageViewModel == value)
                {
                    return;
                }

                _currentPageViewModel = value;
                RaisePropertyChanged(nameof(CurrentPageViewModel));
            }
        }

        public ICommand CreateCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            return _commandHandler.Create(execute, canExecute);
        }

        public ICommand CreateCommand(string name, Action<object> execute, Predicate<object> canExecute = null)
        {
            return _commandHandler.Create(name, execute, canExecute);
        }

        public void AddViewModel(IPageViewModel viewModel)
        {
            PageViewModels.Add(viewModel);
        }

        public void ChangeViewModel(IPageViewModel viewModel)
        {
            CurrentPageViewModel = viewModel;
            // The prompt is cleared before the new page's OnShow runs, so a prompt raised from
            // within OnShow stays after the switch.
            ChangePromptViewModel(null);

            CurrentPageViewModel?.OnShow();
        }

        public void ChangeViewModel(string viewModelName, Dictionary<string, string> parameters = null)
        {
            // Names are compared exactly, and with duplicate names the first registered page wins.
            var viewModel = PageViewModels.FirstOrDefault(vm => vm.Name == viewModelName);
            if (viewModel == null)
            {
                throw new ArgumentException("No ViewModel with name " + viewModelName, nameof(viewModelName));
            }

            // Add parameters before calling OnShow() on new page viewmodel
            if (parameters != null)
            {
                // Null parameters leave the page's previous Parameters in place rather than
                // clearing them.
                viewModel.Parameters = parameters;
            }

            ChangeViewModel(viewModel);
        }

        public bool ViewModelExists(string viewModelName)
        {
            return PageViewModels.Any(vm => vm.Name == viewModelName);
        }

        public IPageViewModel CurrentPromptViewModel
        {
            get => _currentPromptViewModel;

            set
            {
                if (_currentPromptViewModel == value)
                {
                    return;
                }

                _currentPromptViewModel = value;
                RaisePropertyChanged(nameof(CurrentPromptViewModel));
            }
        }

        public void ChangePromptViewModel(IPageViewModel viewModel)
        {
            CurrentPromptViewModel = viewModel;
            CurrentPromptViewModel?.OnShow();
        }

        public void OnTaskException(Task task)
        {
            if (task.Exception == null)
            {
                return;
            }

            // A faulted task's Exception is an AggregateException, so its first inner exception is
            // used when present because it holds the underlying error.
            Exception firstException = task.Exception;
            if (task.Exception.InnerException != null)
            {
                firstException = task.Exception.InnerException;
            }

            EventLog.WriteError(firstException, "{0}", firstException.Message);
            // The resource string receives the message as {0} and a line break as {1}.
            MessageBox.Show(string.Format(ResourceHandler.GetString("ExceptionPleaseCheckWindowsEventLogForMoreInformation"), firstException.Message, Environment.NewLine),
                ResourceHandler.GetString("UnhandledException"), MessageBoxButtons.OK, MessageBoxIcon.Error);

            CloseApplication();
        }

        protected static void CloseApplication()
        {
            // Exits with code 0 even on this error path.
            Environment.Exit(0);
        }
    }
}

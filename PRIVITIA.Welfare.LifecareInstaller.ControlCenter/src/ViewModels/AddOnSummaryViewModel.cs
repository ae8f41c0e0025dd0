/*
 * Shows the result page after an add-on installation. It exposes the error list of the progress
 * page it was given and flashes the application window when shown. It also offers a command that
 * opens that page's log path.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Input;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    public class AddOnSummaryViewModel : LccPageViewModelBase
    {
        private readonly AddOnProgressViewModel _addOnProgressViewModel;
        /// <summary>
        /// Returns the progress page's own collection rather than a copy, so errors added there
        /// appear here too.
        /// </summary>
        public ObservableCollection<ErrorItem> ErrorList { get { return _addOnProgressViewModel.ErrorList; } }

        #region Constructors
        public AddOnSummaryViewModel(ApplicationViewModel applicationViewModel, AddOnProgressViewModel addOnProgressViewModel)
            : base(applicationViewModel)
        {
            _addOnProgressViewModel = addOnProgressViewModel;
        }

        public override void OnShow()
        {
            FlashApplicationWindow();
        }
        #endregion

        #region Commands
        public ICommand OpenLogCommand { get { return CreateCommand((p) => OpenLog()); } }
        #endregion

        public override string Name
        {
            get { return "AddOnSummary"; }
        }
        #region Methods
        private void OpenLog()
        {
            // LogPath is passed on unchecked, as the progress page holds it.
            Process.Start(_addOnProgressViewModel.LogPath);
        }

        #endregion
    }
}

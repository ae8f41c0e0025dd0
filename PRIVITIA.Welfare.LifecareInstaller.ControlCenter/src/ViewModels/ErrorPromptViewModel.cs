/*
 * Holds the title, message and button choices of one error prompt, all fixed at construction.
 * SetPromptResultCommand accepts only a PromptResult parameter and hands it to SetPromptResult,
 * which reports it and closes the prompt.
 */
using System.Windows.Input;
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// Asks the user how to go on after an installation error: the buttons shown are those asked for, and the
    /// one chosen goes back to the waiting page as a PromptResult.
    /// </summary>
    public class ErrorPromptViewModel : LccPageViewModelBase
    {
        private readonly IPromptCallbacks _callbacks;

        public ErrorPromptViewModel(ApplicationViewModel applicationViewModel, IPromptCallbacks callbacks, string title, string message,
            bool showOk, bool showAbort, bool showRetry, bool showIgnore, bool showCancel) : base(applicationViewModel)
        {
            _callbacks = callbacks;
            Title = title;
            Message = message;
            ShowOk = showOk;
            ShowAbort = showAbort;
            ShowRetry = showRetry;
            ShowIgnore = showIgnore;
            ShowCancel = showCancel;
        }

        public override string Name => "ErrorPrompt";

        public string Title { get; }
        public string Message { get; }
        public bool ShowOk { get; }
        public bool ShowAbort { get; }
        public bool ShowRetry { get; }
        public bool ShowIgnore { get; }
        public bool ShowCancel { get; }

        public ICommand SetPromptResultCommand
        {
            get { return CreateCommand(p => SetPromptResult((PromptResult)p), p => p is PromptResult); }
        }

        /// <summary>
        /// Flashes the taskbar entry only when the main window is not active, so a prompt raised in
        /// the background gets noticed.
        /// </summary>
        public override void OnShow()
        {
            FlashApplicationWindow();
        }

        /// <summary>
        /// The callbacks get the result before the prompt is removed by passing null to
        /// ChangePromptViewModel.
        /// </summary>
        public void SetPromptResult(PromptResult result)
        {
            _callbacks.SetPromptResult(result);
            ApplicationViewModel.ChangePromptViewModel(null);
        }
    }
}

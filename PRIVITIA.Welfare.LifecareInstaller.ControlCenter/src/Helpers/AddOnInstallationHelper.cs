/*
 * Start runs Install as a background task. Install narrows the installation parameters to one
 * domain and the chosen add-ons, builds an InstallContext whose callbacks point back into this
 * class, and sets up a file log mirrored into the progress page. It then registers the two
 * passwords, adds one system installer per chosen add-on and runs them, rolling back when the run
 * fails. The progress callbacks share the two action counters: OnSystemFinish advances the offset
 * and OnActionProgress turns offset plus action index into a percentage of the total. Errors of
 * either kind land in the view model's ErrorList.
 */
using System;
using System.Threading.Tasks;
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels;
using PRIVITIA.Welfare.LifecareInstaller.Setup;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Installers;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using WE.Deploy.Manifests;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter
{
    /// <summary>
    /// Installs the chosen add-on subsystems into one domain of the existing installation: the
    /// setup engine's system installers run in the background and report to the progress page.
    /// </summary>
    public class AddOnInstallationHelper
    {
        private readonly IResourceHandler _resourceHandler;
        private readonly AddOnConfiguration _configuration;
        private readonly IInstallationParameters _installationParameters;
        private readonly AddOnProgressViewModel _viewModel;
        private readonly ManifestReader _manifest;
        /// <summary>
        /// Sum of the actions of all added installers, taken before the run starts; it is the
        /// denominator of the progress percentage.
        /// </summary>
        private int _totalActionCount;
        /// <summary>
        /// Actions of the systems already finished, raised in OnSystemFinish, so that a later
        /// system's action indexes continue from where the earlier ones ended.
        /// </summary>
        private int _totalActionOffset;

        public AddOnInstallationHelper(IResourceHandler resourceHandler, AddOnConfiguration configuration, IInstallationParameters installationParameters, AddOnProgressViewModel viewModel, ManifestReader manifest)
        {
            _resourceHandler = resourceHandler;
            _configuration = configuration;
            _installationParameters = installationParameters;
            _viewModel = viewModel;
            _manifest = manifest;
        }

        /// <summary>
        /// Starts the installation; <paramref name="onCompleted"/> runs when it has ended, also after a failure.
        /// </summary>
        public void Start(string domain, bool population, bool familyCare, bool education, bool elderlyCare, bool ecPlanning, Action onCompleted)
        {
            // Start returns at once. Because every exception is caught inside the task, the task
            // never faults.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Install(domain, population, familyCare, education, elderlyCare, ecPlanning);
                }
                catch (Exception ex)
                {
                    // This path covers exceptions only; a run that returns false is reported
                    // inside Install, with the log path as the message.
                    _viewModel.ErrorList.Add(new ErrorItem(_resourceHandler.GetString("AddOnInstallationFailed"), ex.Message));
                }
                finally
                {
                    // onCompleted runs inside the task after success, a reported failure or an
                    // exception, not on the thread that called Start.
                    onCompleted();
                }
            });
        }

        private void Install(string domain, bool population, bool familyCare, bool education, bool elderlyCare, bool ecPlanning)
        {
            // only the chosen domain and the chosen add-ons are installed
            _installationParameters.SetSingleDomain(domain);
            // The flags are negated: each add-on that was not chosen is hidden.
            _installationParameters.HideSubSystems(!population, !familyCare, !education, !elderlyCare, !ecPlanning);

            var context = new InstallContext(null, null, null, null, null)
            {
                InstallationParameters = _installationParameters,
                OnSystemStart = OnSystemStart,
                OnActionProgress = OnActionProgress,
                OnSystemFinish = OnSystemFinish,
                Prompt = Prompt,
                DatabasePrompt = DatabasePrompt,
                PasswordPrompt = _viewModel.ShowPasswordPrompt
            };
            // The configured target directory wins when it is not blank; otherwise the existing
            // installation's path is used, or null when there is no existing installation info.
            // The With calls return the context used from here on, hence the reassignment.
            context = context.WithTargetDir(string.IsNullOrWhiteSpace(_configuration.TargetDir) ? context.ExistingInstallationInfo?.InstallationPath : _configuration.TargetDir)
                .WithManifest(_manifest);

            // The file log is created after the target directory is applied, because its directory
            // is read from the updated context.
            var log = new Log(LogEventType.Debug, context.InstallationDirectories.LogDirectory, context.InstallId);
            _viewModel.LogPath = log.LogPath;
            // The file log goes first, so the DuplexLog's path and contents are those of the file.
            context.Log = new DuplexLog(log, new InstallerUiLog(_viewModel.LogList));

            // Both passwords are handed to the installers by name through the context.
            context.AddPassword("TssAdminPassword", _configuration.CoreConfiguration.Password);
            context.AddPassword("SystemDbUserPwd", _configuration.DatabaseConfiguration.Password);

            var handler = new SystemInstallerHandler(context);
            if (population)
            {
                // For population, the country "se" gets KirInstaller and every other country
                // KarInstaller; the cast gives both branches of the conditional one type.
                handler.Add(context.IsCountry("se") ? (ISystemInstaller)new KirInstaller(context) : new KarInstaller(context));
            }
            if (familyCare)
            {
                handler.Add(new IfoInstaller(context));
            }
            if (education)
            {
                handler.Add(new BouInstaller(context));
            }
            if (elderlyCare)
            {
                handler.Add(new VooInstaller(context));
            }
            if (ecPlanning)
            {
                handler.Add(new EcPlanningInstaller(context));
            }

            // Both counters are reset for each run, and the total is read only after all
            // installers have been added.
            _totalActionOffset = 0;
            _totalActionCount = handler.InstallActionCount;
            // If this throws, nothing is installed and the exception reaches Start's catch.
            handler.VerifyDependencies();
            // On a false result the error is listed first, then the installed systems are rolled
            // back.
            if (!handler.Install())
            {
                _viewModel.ErrorList.Add(new ErrorItem(_resourceHandler.GetString("AddOnInstallationFailed"), log.LogPath));
                handler.Rollback();
            }
            // Progress reaches 100 whether the run succeeded or failed, but not when an exception
            // escaped.
            _viewModel.ProgressPercent = 100.0;
        }

        private void OnSystemStart(ISystemInstaller system, InstallationAction installationAction, int systemIndex)
        {
            _viewModel.SystemStatus = system.Name;
        }

        private void OnSystemFinish(ISystemInstaller system, InstallationAction installationAction, int totalOffset)
        {
            // Adds the value the handler passes for the finished system to the running offset.
            _totalActionOffset += totalOffset;
        }

        private void OnActionProgress(string status, InstallationAction installationAction, int actionIndex, int actionCount)
        {
            _viewModel.ActionStatus = status;
            if (_totalActionCount > 0)
            {
                // With a total of 40, an offset of 10 and action index 5, progress is 15 × 100 /
                // 40 = 37.5. Math.Min caps the value at 100, and a zero total skips the update so
                // there is no division by zero.
                _viewModel.ProgressPercent = Math.Min(100.0, (_totalActionOffset + actionIndex) * 100.0 / _totalActionCount);
            }
        }

        private PromptResult Prompt(string title, string message, PromptButtons promptButtons)
        {
            // The flags follow the order used in DatabasePrompt (ok, abort, retry, ignore,
            // cancel). For example, RetryCancel shows only retry and cancel, while
            // AbortRetryIgnore shows abort, retry and ignore.
            return _viewModel.ShowPrompt(title, message,
                promptButtons == PromptButtons.Ok || promptButtons == PromptButtons.OkCancel,
                promptButtons == PromptButtons.AbortRetryIgnore,
                promptButtons == PromptButtons.AbortRetryIgnore || promptButtons == PromptButtons.RetryCancel,
                promptButtons == PromptButtons.AbortRetryIgnore,
                promptButtons == PromptButtons.OkCancel || promptButtons == PromptButtons.RetryCancel);
        }

        private PromptResult DatabasePrompt(string message, bool ignore, bool abort, bool retry)
        {
            // A database prompt never offers ok or cancel; the caller picks which of ignore, abort
            // and retry appear.
            return _viewModel.ShowPrompt(_resourceHandler.GetString("DatabaseError"), message, false, abort, retry, ignore, false);
        }
    }
}

/*
 * Runs a list of system installers through the installer phases in the order they were added,
 * reporting progress through the install context callbacks. Install runs PreInstall, Install and
 * PostInstall, each as a pass over all systems, and records a success flag per system and phase.
 * It stops early when an AbortOnError system fails badly in either of the first two phases, then
 * mails a report when any step failed. ActivateFeatures, Rollback, Uninstall and
 * VerifyDependencies loop over the same list but wrap any exception in InstallException. The count
 * properties sum GetActionCount for the same phases that feed the running offsets.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using InstallContext = PRIVITIA.Welfare.LifecareInstaller.Setup.Entities.InstallContext;
using System.Linq;
using System.Text;

using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;

using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class SystemInstallerHandler
    {
        /// <summary>
        /// The order of addition is the order in which every phase runs.
        /// </summary>
        private readonly List<ISystemInstaller> _systemInstallers = new List<ISystemInstaller>();
        /// <summary>
        /// Keyed "&lt;system&gt;.&lt;action&gt;" using the installer's ToString, and true only for
        /// ActionHandlerResult.Success. Cleared at the start of each Install and read by
        /// SendEmailReport.
        /// </summary>
        private readonly Dictionary<string, bool> _installationResult = new Dictionary<string, bool>();

        private InstallContext InstallContext { get; }

        private ILog Log => InstallContext.Log;
        private IInstallationParameters InstallationParameters => InstallContext.InstallationParameters;

        public int SystemCount => _systemInstallers.Count;

        /// <summary>
        /// Equals the final totalOffset of Install when no phase is cut short.
        /// </summary>
        public int InstallActionCount
        {
            get
            {
                int ret = 0;
                foreach (ISystemInstaller system in _systemInstallers)
                {
                    ret += system.GetActionCount(InstallationAction.PreInstall);
                    ret += system.GetActionCount(InstallationAction.Install);
                    ret += system.GetActionCount(InstallationAction.PostInstall);
                }
                return ret;
            }
        }

        public int UninstallActionCount
        {
            get
            {
                int ret = 0;
                foreach (ISystemInstaller system in _systemInstallers)
                {
                    ret += system.GetActionCount(InstallationAction.Uninstall);
                }
                return ret;
            }
        }

        public int RollbackActionCount
        {
            get
            {
                int ret = 0;
                foreach (ISystemInstaller system in _systemInstallers)
                {
                    ret += system.GetActionCount(InstallationAction.Rollback);
                }
                return ret;
            }
        }

        public int ActivateFeaturesActionCount
        {
            get
            {
                int ret = 0;
                foreach (ISystemInstaller system in _systemInstallers)
                {
                    ret += system.GetActionCount(InstallationAction.ActivateFeatures);
                    ret += system.GetActionCount(InstallationAction.PostActivateFeatures);
                }
                return ret;
            }
        }

        public SystemInstallerHandler(InstallContext installContext)
        {
            this.InstallContext = installContext;
        }

        /// <summary>
        /// PostInstall runs only when neither earlier phase aborted, and the report step runs in
        /// every case. The result is true only if every recorded step succeeded, which includes the
        /// case where no installer was added.
        /// </summary>
        public bool Install()
        {
            _installationResult.Clear();
            // The offset carries across phases. With two systems of 2 pre-install and 3 install
            // actions each, OnSystemFinish sees 2, 4, 7, 10.
            int totalOffset = 0;
            if (RunSystemInstaller(InstallationAction.PreInstall, ref totalOffset)
                && RunSystemInstaller(InstallationAction.Install, ref totalOffset))
            {
                RunSystemInstaller(InstallationAction.PostInstall, ref totalOffset);
            }

            SendEmailReport();

            return _installationResult.All(kv => kv.Value);
        }

        /// <summary>
        /// Runs one phase over every system. An offset is added only when the call returns; if it
        /// throws, the failure is logged, recorded as BreakingFailure and the offset is not
        /// advanced. Returns false, leaving later systems unrun, only for a BreakingFailure in
        /// PreInstall or Install on a system with AbortOnError. Any other result that is not
        /// Success is recorded as failed but does not stop the loop.
        /// </summary>
        private bool RunSystemInstaller(InstallationAction installationAction, ref int totalOffset)
        {
            for (int i = 0; i < _systemInstallers.Count; i++)
            {
                var systemInstaller = _systemInstallers[i];
                // OnSystemStart gets the index within this phase, while OnSystemFinish gets the
                // running action total.
                OnSystemStart(systemInstaller, installationAction, i);
                ActionHandlerResult result = ActionHandlerResult.Success;

                try
                {
                    if (installationAction == InstallationAction.PreInstall)
                    {
                        result = systemInstaller.PreInstall();
                        totalOffset += systemInstaller.GetActionCount(InstallationAction.PreInstall);
                    }
                    else if (installationAction == InstallationAction.Install)
                    {
                        result = systemInstaller.Install();
                        totalOffset += systemInstaller.GetActionCount(InstallationAction.Install);
                    }
                    else if (installationAction == InstallationAction.PostInstall)
                    {
                        result = systemInstaller.PostInstall();
                        totalOffset += systemInstaller.GetActionCount(InstallationAction.PostInstall);
                    }
                }
                catch (SystemException e)
                {
                    result = ActionHandlerResult.BreakingFailure;
                    Log.TraceMsg(LogEventType.Error,
                        "{0}.{1} failed with SystemException {2}", systemInstaller, installationAction, e.Message);
                }
                catch (Exception ex)
                {
                    result = ActionHandlerResult.BreakingFailure;
                    Log.TraceMsg(LogEventType.Error, ex,
                        "{0}.{1} failed with Exception {2}", systemInstaller, installationAction, ex.Message);
                }

                OnSystemFinish(systemInstaller, installationAction, totalOffset);

                // Recorded before the abort check, so the failing step appears in the report even
                // when the phase stops here.
                _installationResult.Add(string.Format("{0}.{1}", systemInstaller, installationAction), result == ActionHandlerResult.Success);

                if (installationAction == InstallationAction.PreInstall || installationAction == InstallationAction.Install)
                {
                    // break
                    if (result == ActionHandlerResult.BreakingFailure && systemInstaller.AbortOnError)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private void OnSystemStart(ISystemInstaller system, InstallationAction installationAction, int systemIndex)
        {
            InstallContext.OnSystemStart?.Invoke(system, installationAction, systemIndex);
        }

        private void OnSystemFinish(ISystemInstaller system, InstallationAction installationAction, int totalOffset)
        {
            InstallContext.OnSystemFinish?.Invoke(system, installationAction, totalOffset);
        }

        /// <summary>
        /// Builds HTML and plain-text result lists from every recorded step. Mail goes out only
        /// when at least one step failed and there is at least one recipient. Recipients are the
        /// general addresses plus those configured for each failed system, with duplicates removed.
        /// </summary>
        private void SendEmailReport()
        {
            var emailRecipients = InstallationParameters.GetEmails().ToList();

            var htmlResultBuilder = new StringBuilder();
            var plainResultBuilder = new StringBuilder();
            foreach (var kvp in _installationResult)
            {
                // The last two parts after splitting on '.' are used, so the key
                // "Setup.CoreInstaller.Install" gives system CoreInstaller and action Install even
                // when the installer's name contains dots.
                var result = kvp.Key.Split(new[] { '.' });
                string system = result[result.Length - 2];
                string action = result[result.Length - 1];
                if (kvp.Value)
                {
                    Log.TraceMsg(LogEventType.Information, "{0} succeeded.", kvp.Key);
                    htmlResultBuilder.Append($"<li>{system}.{action} succeeded.</li>");
                    plainResultBuilder.Append($"- {system}.{action} succeeded.\r\n");
                }
                else
                {
                    Log.TraceMsg(LogEventType.Information, "{0} FAILED.", kvp.Key);
                    htmlResultBuilder.Append($"<li style='color:#E51400;'><strong>{system}.{action} FAILED.</strong></li>");
                    plainResultBuilder.Append($"- {system}.{action} FAILED.\r\n");
                    // System-specific addresses are added once per failed step and deduplicated
                    // below.
                    emailRecipients.AddRange(InstallationParameters.GetEmails(system));
                }
            }
            emailRecipients = emailRecipients.Distinct().ToList();

            if (_installationResult.Any(kv => !kv.Value) && emailRecipients.Count > 0)
            {
                Log.TraceMsg(LogEventType.Information, "Installation failed. Sending email to: {0}", string.Join(";", emailRecipients));
                string server = InstallationParametersUtil.GetThisServer(InstallationParameters);

                string htmlBody = $@"<!DOCTYPE html>
<html>
<head>
    <meta charset='utf-8'>
    <title>LifecareInstaller Installation Report</title>
    <style>
        body {{ font-family: Arial, sans-serif; }}
        h2 {{ color: #333; }}
        ul {{ list-style-type: none; padding-left: 0; }}
        li {{ padding: 5px 0; }}
        .info {{ margin-top: 20px; padding: 10px; background-color: #f0f0f0; border-left: 4px solid #E51400; }}
    </style>
</head>
<body>
    <h2>LifecareInstaller Installation Report</h2>
    <p><strong>Server:</strong> {server}</p>
    <p><strong>Status:</strong> <span style='color:#E51400;'>Failed</span></p>

    <h3>Installation Results</h3>
    <ul>
        {htmlResultBuilder}
    </ul>

    <div class='info'>
        <p><strong>Note:</strong> The detailed installation log is attached to this email.</p>
    </div>
</body>
</html>";

                string plainBody = $@"LifecareInstaller Installation Report
======================================

Server: {server}
Status: Failed

Installation Results
--------------------

{plainResultBuilder}

Note: The detailed installation log is attached to this email.";

                // The full log from GetHtmlLog is wrapped in its own HTML page and passed as the
                // last argument to SendEmail.
                string htmlLogContent = $@"<!DOCTYPE html>
<html>
<head>
    <meta charset='utf-8'>
    <title>LifecareInstaller Detailed Log</title>
    <style>
        body {{ font-family: 'Consolas', 'Courier New', monospace; font-size: 12px; }}
        pre {{ margin: 0; white-space: pre-wrap; word-wrap: break-word; }}
    </style>
</head>
<body>
    <h1>Detailed Installation Log</h1>
    <p><strong>Server:</strong> {server}</p>
    <hr>
    {Log.GetHtmlLog()}
</body>
</html>";

                var emailHelper = new EmailHelper(Log);
                emailHelper.SendEmail("smtp.mailrelay.example", "noreply@mailrelay.example",
                                     emailRecipients,
                                     "LifecareInstaller installation error (" + server + ")",
                                     htmlBody,
                                     plainBody,
                                     htmlLogContent);
            }
        }

        /// <summary>
        /// Reports each system's own rollback action count to OnSystemFinish, not a running total.
        /// The first exception stops the loop and is rethrown as InstallException.
        /// </summary>
        public void Rollback()
        {
            try
            {
                for (int i = 0; i < _systemInstallers.Count; i++)
                {
                    ISystemInstaller systemInstaller = _systemInstallers[i];
                    OnSystemStart(systemInstaller, InstallationAction.Rollback, i);
                    systemInstaller.Rollback();
                    OnSystemFinish(systemInstaller, InstallationAction.Rollback, systemInstaller.GetActionCount(InstallationAction.Rollback));
                }
            }
            catch (Exception e)
            {
                throw new InstallException("Failed to rollback Lifecare server!", e);
            }
        }

        /// <summary>
        /// Raises no progress callbacks; the first failing system stops the rest, and the error is
        /// wrapped in InstallException.
        /// </summary>
        public void Uninstall()
        {
            try
            {
                foreach (ISystemInstaller systemInstaller in _systemInstallers)
                {
                    systemInstaller.Uninstall();
                }
            }
            catch (Exception e)
            {
                throw new InstallException("Failed to uninstall Lifecare server!", e);
            }
        }

        /// <summary>
        /// Every system runs ActivateFeatures before any runs PostActivateFeatures, and both phases
        /// share one running offset.
        /// </summary>
        public void ActivateFeatures()
        {
            int totalOffset = 0;
            RunActivateFeatures(InstallationAction.ActivateFeatures, ref totalOffset);
            RunActivateFeatures(InstallationAction.PostActivateFeatures, ref totalOffset);
        }

        /// <summary>
        /// Unlike RunSystemInstaller, any exception ends the phase at once and propagates as
        /// InstallException, so later systems and the post phase do not run.
        /// </summary>
        private void RunActivateFeatures(InstallationAction installationAction, ref int totalOffset)
        {
            try
            {
                for (int i = 0; i < _systemInstallers.Count; i++)
                {
                    ISystemInstaller systemInstaller = _systemInstallers[i];
                    OnSystemStart(systemInstaller, installationAction, i);

                    if (installationAction == InstallationAction.ActivateFeatures)
                    {
                        systemInstaller.ActivateFeatures();
                        totalOffset += systemInstaller.GetActionCount(InstallationAction.ActivateFeatures);
                    }
                    else if (installationAction == InstallationAction.PostActivateFeatures)
                    {
                        systemInstaller.PostActivateFeatures();
                        totalOffset += systemInstaller.GetActionCount(InstallationAction.PostActivateFeatures);
                    }

                    OnSystemFinish(systemInstaller, installationAction, totalOffset);
                }
            }
            catch (Exception e)
            {
                throw new InstallException("Failed to activate features!", e);
            }
        }

        /// <summary>
        /// Collects problems from every system before reporting any; an exception from any system
        /// is wrapped at once. Items that ParameterItemComparer treats as equal are logged once
        /// each, as Key or Key=Value followed by the error, and then the method throws if any
        /// remain.
        /// </summary>
        public void VerifyDependencies()
        {
            var incorrectParameters = new List<ParameterItem>();
            try
            {
                foreach (ISystemInstaller systemInstaller in _systemInstallers)
                {
                    incorrectParameters.AddRange(systemInstaller.VerifyDependencies());
                }
            }
            catch (Exception e)
            {
                throw new InstallException("Failed to verify dependencies!", e);
            }

            if (incorrectParameters.Count > 0)
            {
                incorrectParameters.Distinct(new ParameterItemComparer()).ForEach(pi =>
                    Log.TraceMsg(LogEventType.Error, "Incorrect parameter {0}{1}, {2}",
                        pi.Key, string.IsNullOrEmpty(pi.Value) ? string.Empty : "=" + pi.Value, pi.Error));

                throw new InstallException("Failed to verify dependencies!");
            }
        }

        public void Add(ISystemInstaller system)
        {
            _systemInstallers.Add(system);
        }

        public void Clear()
        {
            _systemInstallers.Clear();
        }
    }
}

/*
 * Starts the local TSS in exclusive mode for the TSS admin, or stops it, depending on the flag
 * passed at construction.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class TssExclusiveAction : BaseAction, IAction
    {
        private readonly bool _start;

        public string Description
        {
            get { return _start ? "Starting TSS in exclusive mode" : "Stopping TSS"; }
        }

        public TssExclusiveAction(InstallContext installContext, bool start)
            : base(installContext)
        {
            _start = start;
        }

        /// <summary>
        /// Added only where the None subsystem is enabled and the server has the Setup role.
        /// </summary>
        public bool ShouldBeAdded()
        {
            return InstallationParametersUtil.IsEnabled(InstallationParameters, SubSystem.None) &&
                   InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.Setup);
        }

        protected override void Run()
        {
            TssStartStop();
        }

        private void TssStartStop()
        {
            // The service is built from the target directory and the TSS database type, which
            // defaults to codebase.
            var securityService = new SecurityService(InstallContext.TargetDirectory,
                InstallationParameters.GetValue("TssDatabaseType", "codebase"), Log);
            if (_start)
            {
                try
                {
                    Log.TraceMsg(LogEventType.Debug, "Start TSS in exclusive mode for user {0}", InstallationParameters.GetValue("TssAdmin", ""));
                    // Start failures are wrapped in an ActionException; stopping uses the static
                    // Stop and is not wrapped, so its exceptions pass through unchanged.
                    securityService.StartExclusiveMode(InstallationParameters.GetValue("TssAdmin", ""));
                }
                catch (System.Exception ex)
                {
                    throw new ActionException("Failed to start tss in exclusive mode", ex);
                }
            }
            else
            {
                SecurityService.Stop();
            }
        }
    }
}

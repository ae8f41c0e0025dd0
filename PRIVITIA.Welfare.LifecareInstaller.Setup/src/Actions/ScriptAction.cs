/*
 * For each domain where the subsystem is enabled on this server, one shared ScriptHandler runs the
 * subsystem's scripts for that domain. Each domain is logged before its scripts run.
 */
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>Runs the licensed scripts of a subsystem in each domain it is enabled in (ScriptHandler).</summary>
    public class ScriptAction : BaseAction, IAction
    {
        private readonly SubSystem _subSystem;

        public ScriptAction(IInstallContext installContext, SubSystem subSystem) : base(installContext)
        {
            _subSystem = subSystem;
        }

        public string Description => $"Running {_subSystem} scripts";

        /// <summary>
        /// Always added; if no domain is enabled, Run does nothing.
        /// </summary>
        public bool ShouldBeAdded() => true;

        protected override void Run()
        {
            var scriptHandler = new ScriptHandler(InstallContext);
            // ToList fixes the domain list before any script runs.
            foreach (var domain in InstallationParameters.DomainNames.Where(d => InstallationParameters.IsEnabledDomain(d, _subSystem, InstallationParameters.GetThisServer())).ToList())
            {
                Log.TraceMsg(LogEventType.Information, "Running {0} scripts for {1}", _subSystem, domain);
                scriptHandler.RunTask(_subSystem, domain);
            }
        }
    }
}

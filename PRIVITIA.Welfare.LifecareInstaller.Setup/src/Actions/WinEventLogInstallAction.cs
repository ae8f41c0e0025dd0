/*
 * Registers the installer's Windows event log sources when they are missing, after confirming the
 * process has administrator rights. Run delegates to AddValuesToEventlog, which walks the fixed
 * list from GetWinEventLogsValues and logs whether each source was created or already present.
 */
using System.Collections.Generic;
using System.Security.Principal;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using System.Diagnostics;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    class WinEventLogInstallAction : BaseAction, IAction
    {
        
        public string Description => "Configuring Windows Event log";

        public WinEventLogInstallAction(IInstallContext installContext) : base(installContext)
        {
        }

        public bool ShouldBeAdded() => true;

        protected override void Run()
        {
            AddValuesToEventlog();
        }

        private void AddValuesToEventlog()
        {
            using var identity = WindowsIdentity.GetCurrent();
            // Without administrator rights the method logs an error and returns without throwing,
            // so no source is checked or created.
            if (!new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator))
            {
                Log.TraceMsg(LogEventType.Error,$"{nameof(WinEventLogInstallAction)}.{nameof(AddValuesToEventlog)}: Installation failed, must be run by a user with Administrative privileges!");
                return;
            }
            foreach (WinEventLogValue winEventLogValue in GetWinEventLogsValues())
            {
                //Checks whether the source is registered
                if (!EventLog.SourceExists(winEventLogValue.Source))
                {
                    EventLog.CreateEventSource(winEventLogValue.Source, winEventLogValue.WindowsLogName);
                    // The doubled braces survive interpolation as {0} and {1}, which leaves
                    // placeholders for the source and log name arguments passed to TraceMsg.
                    Log.TraceMsg(LogEventType.Information, $"{nameof(WinEventLogInstallAction)}.{nameof(AddValuesToEventlog)}: Event Source {{0}} created for {{1}} log.", winEventLogValue.Source, winEventLogValue.WindowsLogName);
                    // Skips the "exists" message so each source logs exactly one line.
                    continue;
                }
                Log.TraceMsg(LogEventType.Information, $"{nameof(WinEventLogInstallAction)}.{nameof(AddValuesToEventlog)}: Event Source {{0}} exists for {{1}} log.", winEventLogValue.Source, winEventLogValue.WindowsLogName);
            }
        }
        /// <summary>
        /// A fixed sequence of two entries, both built with "Application" as the first argument;
        /// adding a source means adding a yield here.
        /// </summary>
        private static IEnumerable<WinEventLogValue> GetWinEventLogsValues()
        {
            yield return new WinEventLogValue("Application", "PRIVITIA.Welfare.SysLog");
            yield return new WinEventLogValue("Application", "MemoryCacheSessionStateStore");
        }
    }
}

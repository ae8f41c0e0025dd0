/*
 * Recycles or restarts the IIS application pools whose names do not contain Houston, logging the
 * start of the action and the number of pools handled. Each call builds its own IisManager, which
 * writes through a SysLogWrapper around the given log.
 */
using System.Linq;
using System.Threading;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using WE.Deploy;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public static class IisAppPoolUtil
    {
        public static void RecycleAppPools(ILog log)
        {
            log.TraceMsg(LogEventType.Information, "Recycle IIS application pools");

            var iisManager = new WE.Deploy.Actions.IisManager(new SysLogWrapper(log));
            // The negative lookahead is checked before every character, so a name matches only if
            // the substring appears at no position.
            var appPools = iisManager.RecycleApplicationPools("^((?!Houston).)*$"); // Excludes pools containing "Houston"
            // Only the recycle path pauses 500 ms before counting; the restart path logs at once.
            Thread.Sleep(500);

            log.TraceMsg(LogEventType.Verbose, "Recycled {0} IIS application pools", appPools.Count());
        }

        public static void RestartAppPools(ILog log)
        {
            log.TraceMsg(LogEventType.Information, "Restart IIS application pools");

            var iisManager = new WE.Deploy.Actions.IisManager(new SysLogWrapper(log));
            var appPools = iisManager.RestartApplicationPools("^((?!Houston).)*$"); // Excludes pools containing "Houston"
            log.TraceMsg(LogEventType.Verbose, "Restarted {0} IIS application pools", appPools.Count());
        }
    }
}

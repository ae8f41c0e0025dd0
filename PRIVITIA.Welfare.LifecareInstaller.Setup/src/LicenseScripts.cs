using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    /// <summary>
    /// The meta scripts a domain's license gives a subsystem: the lines of the license's &lt;SUBSYSTEM&gt;_META
    /// task section (e.g. CCC_META), each a script name optionally followed by /arguments.
    /// </summary>
    public class LicenseScripts
    {
        public LicenseScripts(IInstallContext installContext, License license, SubSystem system)
        {
            var task = system.ToString().ToUpperInvariant() + "_META";
            ScriptsInLicense = license.GetTask(task).Select(line => line.Trim()).ToList();
            installContext.Log.TraceMsg(LogEventType.Verbose, "{0} scripts in license task {1}", ScriptsInLicense.Count, task);
        }

        public List<string> ScriptsInLicense { get; }
    }
}

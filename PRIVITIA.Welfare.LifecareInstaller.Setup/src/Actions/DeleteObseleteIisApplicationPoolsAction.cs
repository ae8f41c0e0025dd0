/*
 * Removes IIS application pools that are either listed in the package's
 * IisApplicationPoolsToBeDeleted.txt or installer-managed and unused by any site application. The
 * constructor builds the list once, and Run removes each pool in its own ServerManager session on
 * the machine's ApplicationHost.config. Removal errors are logged as warnings and never fail the
 * action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using Microsoft.Web.Administration;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class DeleteObseleteIisApplicationPoolsAction : BaseAction, IAction
    {
        private readonly List<string> _obseleteIisApplicationPools;

        private static string IisConfigurationPath
        {
            get
            {
                return Path.Combine(Environment.SystemDirectory, "inetsrv", "config", "ApplicationHost.config");
            }
        }

        public string Description => "Deleting obsolete IIS application pools";

        public DeleteObseleteIisApplicationPoolsAction(IInstallContext installContext)
            : base(installContext)
        {
            _obseleteIisApplicationPools = GetObseleteIisApplicationPools();
        }

        public bool ShouldBeAdded()
        {
            return _obseleteIisApplicationPools.Any();
        }

        protected override void Run()
        {
            foreach (var iisApplicationPool in _obseleteIisApplicationPools)
            {
                RemoveApplicationPool(iisApplicationPool);
            }
        }

        /// <summary>
        /// Removes every pool whose name matches without regard to case, then commits. The matches
        /// are copied to a list first so the collection is not changed while it is being
        /// enumerated. The success message is logged after the commit even when no pool matched.
        /// </summary>
        private void RemoveApplicationPool(string name)
        {
            try
            {
                using (var serverManager = new ServerManager(IisConfigurationPath))
                {
                    serverManager
                        .ApplicationPools
                        .Where(applicationPool => name.Equals(applicationPool.Name, StringComparison.InvariantCultureIgnoreCase))
                        .ToList()
                        .ForEach(applicationPool => serverManager.ApplicationPools.Remove(applicationPool));
                    serverManager.CommitChanges();
                    Log.TraceMsg(LogEventType.Information, name + " has been deleted!");
                }
            }
            catch (Exception exception)
            {
                Log.TraceMsg(LogEventType.Warning, exception, name + " couldn't be deleted!");
            }
        }

        /// <summary>
        /// Without a package this returns an empty list before the unused-pool scan, so nothing is
        /// removed at all. Every non-blank file line is taken as a trimmed pool name, with no
        /// comment handling. A pool that is both listed and unused appears twice, and its second
        /// removal matches nothing.
        /// </summary>
        private List<string> GetObseleteIisApplicationPools()
        {
            var applicationPools = new List<string>();
            if (!InstallContext.HasPackage()) return applicationPools;
            var uri = new Uri(Path.Combine(InstallContext.Package, "PreInstaller", "install", "temp", "IisApplicationPoolsToBeDeleted.txt"));
            if (uri.Exists())
            {
                using (var stream = uri.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var reader = new StreamReader(stream, Encoding.Default))
                {
                    while (reader.Peek() >= 0)
                    {
                        var applicationPool = reader.ReadLine();
                        if (String.IsNullOrWhiteSpace(applicationPool))
                            continue;
                        applicationPools.Add(applicationPool.Trim());
                    }
                }
            }
            using (var manager = new ServerManager(IisConfigurationPath))
            {
                foreach (var applicationPool in manager.ApplicationPools.Where(IsManaged))
                {
                    var isUsed = false;
                    foreach (var site in manager.Sites)
                    {
                        // A pool counts as used if any application of any site names it, compared
                        // without regard to case.
                        if (site.Applications.Any(application => applicationPool.Name.Equals(application.ApplicationPoolName, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            isUsed = true;
                        }
                    }
                    if (!isUsed)
                    {
                        applicationPools.Add(applicationPool.Name);
                    }
                }
            }
            return applicationPools;
        }

        /// <summary>
        /// Excludes DefaultAppPool. Any other pool counts as installer-managed only when a matching
        /// &lt;name&gt;.xml exists under the target directory's
        /// install/files/Iis/Configuration/AppPools folder.
        /// </summary>
        private bool IsManaged(ApplicationPool applicationPool)
        {
            if (applicationPool.Name.Equals("DefaultAppPool", StringComparison.InvariantCultureIgnoreCase)) return false;
            return File.Exists(Path.Combine(InstallationDirectories.TargetDirectory, "install", "files", "Iis", "Configuration", "AppPools", applicationPool.Name + ".xml"));
        }
    }
}

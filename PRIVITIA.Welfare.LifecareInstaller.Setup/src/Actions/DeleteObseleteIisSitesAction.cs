/*
 * Removes installer-managed IIS sites that no longer host any application beyond the root. The
 * sites are found by scanning ApplicationHost.config in the constructor rather than by reading a
 * list from the package. Each site is removed in its own ServerManager session, and failures are
 * logged as warnings without stopping the remaining sites.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using Microsoft.Web.Administration;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class DeleteObseleteIisSitesAction : BaseAction, IAction
    {
        private readonly List<string> _obseleteIisSites;

        private static string IisConfigurationPath
        {
            get
            {
                return Path.Combine(Environment.SystemDirectory, "inetsrv", "config", "ApplicationHost.config");
            }
        }

        public string Description => "Deleting obsolete IIS sites";

        public DeleteObseleteIisSitesAction(IInstallContext installContext)
            : base(installContext)
        {
            _obseleteIisSites = GetObseleteIisSites();
        }

        public bool ShouldBeAdded()
        {
            return _obseleteIisSites.Any();
        }

        protected override void Run()
        {
            foreach (var iisSite in _obseleteIisSites)
            {
                RemoveSite(iisSite);
            }
        }

        /// <summary>
        /// Removes every site whose name matches without regard to case, then commits. The matches
        /// are copied to a list before removal so the collection is not modified during
        /// enumeration.
        /// </summary>
        private void RemoveSite(string name)
        {
            try
            {
                using (var serverManager = new ServerManager(IisConfigurationPath))
                {
                    serverManager
                        .Sites
                        .Where(site => name.Equals(site.Name, StringComparison.InvariantCultureIgnoreCase))
                        .ToList()
                        .ForEach(site => serverManager.Sites.Remove(site));
                    serverManager.CommitChanges();
                    Log.TraceMsg(LogEventType.Information, name + " has been deleted!");
                }
            }
            catch (Exception exception)
            {
                Log.TraceMsg(LogEventType.Warning, exception, name + " couldn't be deleted!");
            }
        }

        private List<string> GetObseleteIisSites()
        {
            var sites = new List<string>();
            using (var manager = new ServerManager(IisConfigurationPath))
            {
                foreach (var site in manager.Sites.Where(IsManaged))
                {
                    // A site qualifies when it has no applications or only the root application at
                    // path "/". A site with, for example, "/" and "/api" is kept.
                    if(!site.Applications.Any() || (site.Applications.Count == 1 && site.Applications[0].Path.Equals("/")))
                    {
                        sites.Add(site.Name);
                    }
                }
            }
            return sites;
        }

        /// <summary>
        /// Default Web Site is never treated as managed. Any other site is managed only when
        /// &lt;name&gt;.xml exists under the target directory's
        /// install/files/Iis/Configuration/Sites folder.
        /// </summary>
        private bool IsManaged(Site site)
        {
            if (site.Name.Equals("Default Web Site", StringComparison.InvariantCultureIgnoreCase)) return false;
            return File.Exists(Path.Combine(InstallationDirectories.TargetDirectory, "install", "files", "Iis", "Configuration", "Sites", site.Name + ".xml"));
        }
    }
}

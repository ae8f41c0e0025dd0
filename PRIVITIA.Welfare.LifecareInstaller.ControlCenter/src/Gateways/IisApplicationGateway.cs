/*
 * Translates IIS application records between the installer's model and the control center's model,
 * while a MovableIisApplicationsHelper built from the given reader and writer does the reading and
 * storing. Listing turns each record's override role names into an IisApplicationLocation. It also
 * turns the record's installed hosts into a sorted, comma-joined list of roles. Saving maps the
 * location back to role names and passes the records to the helper. Because a location holds only
 * Public, Intranet or not-installed, any other override role names are dropped by a read and save
 * round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Lang;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using IisApplication = PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models.IisApplication;
using Installer = PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public class IisApplicationGateway : IIisApplicationGateway
    {
        private readonly MovableIisApplicationsHelper _helper;

        public IisApplicationGateway(IConfigurationReader2 reader, IConfigurationWriter writer)
        {
            _helper = new MovableIisApplicationsHelper(reader, writer);
        }

        public IEnumerable<IisApplication> ListMovableIisApplications(Dictionary<string, IList<string>> serverRolesMapper)
        {
            // The Select is deferred, so the mapping runs again each time the result is
            // enumerated, using the dictionary passed in here.
            return _helper.ListMovableIisApplications().Select(a => Map(a, serverRolesMapper));
        }

        public void SetOverrideRoles(IEnumerable<IisApplication> iisApplications)
        {
            _helper.SetOverrideRoles(iisApplications.Select(Map));
        }

        static private IisApplication Map(Installer.IisApplication iisApplication, Dictionary<string, IList<string>> serverRolesMapper)
        {
            var installedRoles = new List<string>();
            // Hosts missing from serverRolesMapper add no roles. For example, hosts A and B with A
            // mapped to [Web, Db] and B mapped to [Db] give InstalledRoles "Db,Web" after Distinct
            // and ordering.
            foreach (var installedHost in iisApplication.InstalledHosts)
            {
                IList<string> roles;
                if (serverRolesMapper.TryGetValue(installedHost, out roles))
                {
                    installedRoles.AddRange(roles);
                }
            }

            return new IisApplication
            {
                Name = iisApplication.Name,
                Movable = iisApplication.Movable,
                Location = Map(iisApplication.OverrideRoles.ToList()),
                Source = iisApplication.Source,
                InstalledRoles = string.Join(",", installedRoles.Distinct().OrderBy(r => r)),
            };
        }

        static private Installer.IisApplication Map(IisApplication iisApplication)
        {
            return new Installer.IisApplication
            {
                Name = iisApplication.Name,
                Movable = iisApplication.Movable,
                OverrideRoles = Map(iisApplication.Location),
                Source = iisApplication.Source,
            };
        }

        /// <summary>
        /// Matching ignores case. "Public" together with "Intranet" takes precedence over either
        /// one alone, and "notinstalled" is checked after both. Any other set, including an empty
        /// one, gives NotApplicable.
        /// </summary>
        static private IisApplicationLocation Map(List<string> overrideRoles)
        {
            if (overrideRoles.Contains("Public", StringComparison.InvariantCultureIgnoreCase) && overrideRoles.Contains("Intranet", StringComparison.InvariantCultureIgnoreCase))
                return IisApplicationLocation.WebServerAndIntranetServer;

            if (overrideRoles.Contains("Public", StringComparison.InvariantCultureIgnoreCase))
                return IisApplicationLocation.WebServer;

            if (overrideRoles.Contains("Intranet", StringComparison.InvariantCultureIgnoreCase))
                return IisApplicationLocation.IntranetServer;

            if (overrideRoles.Contains("notinstalled", StringComparison.InvariantCultureIgnoreCase))
                return IisApplicationLocation.NotInstalled;

            return IisApplicationLocation.NotApplicable;
        }

        /// <summary>
        /// This is the inverse of the list mapping: NotApplicable and unlisted values give an empty
        /// list, which reads back as NotApplicable. For example, ["public", "batch"] reads as
        /// WebServer and is saved as ["Public"].
        /// </summary>
        static public List<string> Map(IisApplicationLocation location)
        {
            switch (location)
            {
                case IisApplicationLocation.WebServer:
                    return new List<string> { "Public" };
                case IisApplicationLocation.IntranetServer:
                    return new List<string> { "Intranet" };
                case IisApplicationLocation.WebServerAndIntranetServer:
                    return new List<string> { "Public", "Intranet" };
                case IisApplicationLocation.NotInstalled:
                    return new List<string> { "Notinstalled" };
            }
            return new List<string>();
        }
    }
}

/*
 * Removes IIS applications listed as name;site rows in the package's
 * IisApplicationsToBeDeleted.txt and clears their registration from the system domain's
 * configuration. The list is read in the constructor. The action is skipped when the list is empty
 * or when the installation parameters select classic only. Removal errors are not caught here, so
 * one failure stops Run and leaves the later applications in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class DeleteObseleteIisApplicationsAction : BaseAction, IAction
    {
        private readonly List<IisApplication> _obseleteIisApplications;

        public string Description => "Deleting obsolete IIS applications";

        public DeleteObseleteIisApplicationsAction(IInstallContext installContext)
            : base(installContext)
        {
            _obseleteIisApplications = GetObseleteIisApplications(InstallContext);
        }

        public bool ShouldBeAdded()
        {
            return _obseleteIisApplications.Any() && !InstallationParametersUtil.OnlyClassic(InstallContext.InstallationParameters);
        }

        protected override void Run()
        {
            foreach (var iisApplication in _obseleteIisApplications)
            {
                RemoveIisApplication(iisApplication);
            }
        }

        /// <summary>
        /// Removes the application from IIS first, and only then unregisters it and drops its
        /// diagnosed flags and override roles. If the IIS removal throws, the configuration entries
        /// stay as they were.
        /// </summary>
        private void RemoveIisApplication(IisApplication application)
        {
            InstallContext.GetIisManager(SubSystem.Configuration).RemoveIisApplication(application.Site, application.Name);
            var configurationReader = InstallContext.ConfigurationManager.GetReader(ConfigurationManager.SystemDomainId, null);
            var configurationWriter = InstallContext.ConfigurationManager.GetWriter(ConfigurationManager.SystemDomainId);
            var movableIisApplicationsHelper = new MovableIisApplicationsHelper(configurationReader, configurationWriter);
            movableIisApplicationsHelper.UnregisterIisApplication(application.Name);
            movableIisApplicationsHelper.RemoveInstalledDiagnosedFlags(application.Name);
            movableIisApplicationsHelper.RemoveOverrideRoles(application.Name);
        }

        /// <summary>
        /// Reads rows in file order, skipping blank lines, comment rows and rows without a
        /// semicolon. Without a package or file, the list is empty.
        /// </summary>
        private static List<IisApplication> GetObseleteIisApplications(IInstallContext installContext)
        {
            var iisApplications = new List<IisApplication>();
            if (!installContext.HasPackage()) return iisApplications;
            var uri = new Uri(Path.Combine(installContext.Package, "PreInstaller", "install", "temp", "IisApplicationsToBeDeleted.txt"));
            if (uri.Exists())
            {
                using (var stream = uri.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var reader = new StreamReader(stream, Encoding.Default))
                {
                    while (reader.Peek() >= 0)
                    {
                        var iisApplication = reader.ReadLine();
                        if (String.IsNullOrWhiteSpace(iisApplication))
                            continue;
                        if (ValidRow(iisApplication))
                            iisApplications.Add(GetObseleteIisApplication(iisApplication.Trim()));
                    }
                }
            }
            return iisApplications;
        }

        private static bool ValidRow(string row)
        {
            var iisApplication = row.Trim();
            return !iisApplication.StartsWith("#") && !iisApplication.StartsWith("//") && iisApplication.Contains(";");
        }

        /// <summary>
        /// The name comes before the site: "Api;Default Web Site" gives Name Api on site Default
        /// Web Site. Extra fields are ignored.
        /// </summary>
        private static IisApplication GetObseleteIisApplication(string rowToParse)
        {
            var separatedRowToParse = rowToParse.Split(';');
            return new IisApplication
            {
                Name = separatedRowToParse[0].Trim(),
                Site = separatedRowToParse[1].Trim(),
            };
        }

        /// <summary>
        /// Holds one parsed row; both values are trimmed.
        /// </summary>
        private class IisApplication
        {
            public string Site { get; set; }
            public string Name { get; set; }
        }
    }
}

/*
 * Writes an installation parameters file and a meta file into the temp folder, then runs the real
 * MainInstaller with a context whose callbacks record installation start, each system's phase
 * start and action progress. The first test uses a WebServer role with no domains. It expects four
 * systems to pass through PreInstall, Install and PostInstall in order, and a copy of the
 * parameters to land in the install log directory. The second test adds a titan system to the "*"
 * domain for a CoreServer. It expects installation to stop in Titan's install phase with no post
 * phase, and Rollback then to cover five systems.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Installers;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Tests
{
    /// <summary>
    /// MainInstaller on a test installation folder: the system domain only (no licensed customer
    /// domain), so the installers MainInstaller always adds run, plus Titan where it is enabled.
    /// The meta service is a meta file of API version 4, shared because the configuration manager keeps the first one set.
    /// </summary>
    [TestClass]
    public class MainInstallerTests
    {
        /// <summary>
        /// Holds "type:count" once per installation start and "phase:system" for each system start.
        /// </summary>
        private readonly List<string> _systems = new List<string>();
        private readonly List<string> _progress = new List<string>();
        private string _folder;

        [TestInitialize]
        public void CreateInstallationFolder()
        {
            _folder = Path.Combine(Path.GetTempPath(), "mi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
        }

        [TestCleanup]
        public void DeleteInstallationFolder()
        {
            Directory.Delete(_folder, true);
        }

        private MainInstaller Installer(string serverRole, string domains, out InstallContext context)
        {
            // Same path for every test, rewritten each time with identical content.
            string meta = Path.Combine(Path.GetTempPath(), "mi-meta.xml");
            File.WriteAllText(meta, "<Meta><Common><Services><MetaService><ApiVersion>4</ApiVersion></MetaService></Services></Common></Meta>");
            string file = Path.Combine(_folder, "InstallationParameters.xml");
            // The domains fragment is spliced into the parameters element as given; an empty
            // string leaves only the system domain.
            File.WriteAllText(file, "<parameters><parameter key=\"Version\" value=\"1\" /><parameter key=\"Country\" value=\"se\" />" +
                "<parameter key=\"ServerRole\" value=\"" + serverRole + "\" /><parameter key=\"TssServer\" value=\"127.0.0.1\" />" +
                "<parameter key=\"TssAdmin\" value=\"admin\" /><parameter key=\"MetaServiceUri\" value=\"" + new Uri(meta) + "\" />" +
                "<parameter key=\"TargetDir\" value=\"" + Path.Combine(_folder, "target") + "\" />" + domains + "</parameters>");
            var parameters = new InstallationParametersXml(new Uri(file));
            context = new InstallContext
            {
                InstallationParameters = parameters,
                OnInstallationStart = (type, systems, actions) => _systems.Add($"{type}:{systems}"),
                OnSystemStart = (system, phase, index) => _systems.Add($"{phase}:{system.Name}"),
                OnActionProgress = (status, phase, index, count) => _progress.Add($"{phase}:{status}:{index}/{count}")
            }.WithTargetDir(Path.Combine(_folder, "target")).WithPackage(_folder);
            return new MainInstaller(context);
        }

        [TestMethod]
        public void InstallRunsThePhasesOfEverySystemInOrderWithProgress()
        {
            InstallContext context;
            Installer("WebServer", "", out context).Install();

            // Common is expected twice, after PreInstaller and after ManifestInstaller, which
            // gives the count of 4 reported at start.
            var systems = new[] { "PreInstaller", "Common", "ManifestInstaller", "Common" };
            CollectionAssert.AreEqual(new[] { "DefaultInstallation:4" }
                .Concat(systems.Select(s => "PreInstall:" + s))
                .Concat(systems.Select(s => "Install:" + s))
                .Concat(systems.Select(s => "PostInstall:" + s)).ToList(), _systems);
            // The single Event log action is reported at 0/1 and again at 1/1.
            CollectionAssert.Contains(_progress, "Install:Configuring Windows Event log:0/1");
            CollectionAssert.Contains(_progress, "Install:Configuring Windows Event log:1/1");
            // The parameters copy is named after the context's InstallId.
            Assert.IsTrue(File.Exists(Path.Combine(context.InstallLogDirectory, "installationparameters_" + context.InstallId + ".xml")));
        }

        [TestMethod]
        public void AFailedCriticalActionStopsTheInstallationAndRollbackRunsEverySystem()
        {
            InstallContext context;
            var installer = Installer("CoreServer", "<domains><domain name=\"*\"><system name=\"titan\" /></domain></domains>", out context);

            // Titan's install phase breaks off: its broker services can't be read under Mono, and its server part is not in the test folder
            Assert.IsFalse(installer.Install());
            // The last system start recorded is Titan's install phase.
            Assert.AreEqual("Install:Titan", _systems.Last());
            Assert.IsFalse(_systems.Any(s => s.StartsWith("PostInstall")));

            // Cleared so that only the rollback callbacks are compared. _progress is kept, but the
            // check below looks only for a Rollback entry.
            _systems.Clear();
            installer.Rollback();
            // Rollback starts five systems, with Titan between the first Common and
            // ManifestInstaller.
            CollectionAssert.AreEqual(new[] { "DefaultInstallation:5", "Rollback:PreInstaller", "Rollback:Common", "Rollback:Titan", "Rollback:ManifestInstaller", "Rollback:Common" }, _systems);
            CollectionAssert.Contains(_progress, "Rollback:Starting agents:1/1");
        }
    }
}

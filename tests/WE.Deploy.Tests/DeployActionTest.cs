/*
 * Runs a whole deploy and removal of a small package zip against a temporary folder tree, with IIS
 * configuration kept in files under that tree, and then checks a removal whose IIS step fails.
 * Init redirects ServerManager through an environment variable and writes a site definition.
 * CreateContext and CreatePackage supply the environment and the zip that DeployAction,
 * RemoveAction and the direct ServerManager reads all share.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Microsoft.Web.Administration;
using Moq;
using PRIVITIA.Welfare.Common;
using WE.Deploy.Actions;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Gateways;

namespace WE.Deploy.Tests
{
    /// <summary>
    /// A package zip deployed by DeployAction into a target folder, its IIS application and pool in
    /// the IIS stand-in, and removed again by RemoveAction. No configuration service is set up, so
    /// audit log, package information and endpoints are skipped as the actions do then.
    /// </summary>
    [TestClass]
    public class DeployActionTest
    {
        private string _root;

        [TestInitialize]
        public void Init()
        {
            // A new folder for each test run, so repeated or parallel runs do not share files or
            // IIS state.
            _root = Path.Combine(Path.GetTempPath(), "we-deploy-action-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(_root, "Configuration", "Iis", "Sites"));
            // Set before any ServerManager or action is created, so that all IIS reads and writes
            // in the test go to files under the temporary root.
            Environment.SetEnvironmentVariable(ServerManager.FolderVariable, Path.Combine(_root, "iis"));
            // The site definition that the package's installation.config names: pool TestPool and
            // one http binding on 8080.
            File.WriteAllText(Path.Combine(_root, "Configuration", "Iis", "Sites", "Test.Site.xml"),
                "<IisSite><AppPool>TestPool</AppPool><Bindings><Binding Type=\"http\" BindingInformation=\"8080\" /></Bindings></IisSite>");
        }

        [TestCleanup]
        public void Cleanup()
        {
            // The variable is process-wide, so it is cleared before the folder is deleted; later
            // tests in the process then do not read a removed location.
            Environment.SetEnvironmentVariable(ServerManager.FolderVariable, null);
            Directory.Delete(_root, true);
        }

        private DeployContext CreateContext()
        {
            // The single role Core matches the role the package asks for. The IisSite path is the
            // parent of the application folder, which gives sites/Test.Site/App for site Test.Site
            // and path /App.
            var environment = new XmlEnvironmentConfigRepository(new XDocument(new XElement("Configuration",
                new XElement("Roles", new XElement("Role", "Core")),
                new XElement("Path", new XElement("Root", _root), new XElement("IisSite", Path.Combine(_root, "sites"))),
                new XElement("Variables", new XElement("ProductionMode", "false")))), "Domain1");
            return new DeployContext(new ExecutionContext())
            {
                EnvironmentConfigRepository = environment,
                InstallationConfigParser = new InstallationConfigParser(environment, new IisConfigRepositoryXml(environment, Path.Combine(_root, "Configuration", "Iis")))
            };
        }

        /// <summary>
        /// Writes three entries. Only installation.config has content the deploy interprets: the
        /// site, the /App path and the Core role. The other two entries hold short text.
        /// </summary>
        private string CreatePackage()
        {
            var zipPath = Path.Combine(_root, "WE.Test.zip");
            using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                foreach (var entry in new[] { "installation.config", "web.config", "bin/WE.Test.dll" })
                {
                    using (var writer = new StreamWriter(zip.CreateEntry(entry).Open()))
                    {
                        writer.Write(entry == "installation.config"
                            ? "<IisApp><Type>IisApplication</Type><Site>Test.Site</Site><Path>/App</Path><Roles><Role>Core</Role></Roles></IisApp>"
                            : entry == "web.config" ? "<configuration />" : "binary");
                    }
                }
            }
            return zipPath;
        }

        [TestMethod]
        public void DeploysIntoIisAndRemovesAgain()
        {
            var context = CreateContext();
            var zip = CreatePackage();
            var physicalPath = Path.Combine(_root, "sites", "Test.Site", "App");
            // IsInstalled is false before the deploy, so the later true comes from the deploy
            // itself.
            Assert.IsFalse(new DeployAction(context).IsInstalled(zip));

            var result = new DeployAction(context).Deploy(zip, operationalWs: false);

            Assert.IsTrue(result.Success, result.Message);
            Assert.IsTrue(File.Exists(Path.Combine(physicalPath, "bin", "WE.Test.dll")));
            using (var serverManager = new ServerManager())
            {
                Assert.AreEqual(physicalPath, serverManager.Sites["Test.Site"].Applications["/App"].VirtualDirectories["/"].PhysicalPath);
                Assert.IsNotNull(serverManager.ApplicationPools["TestPool"]);
            }
            Assert.IsTrue(new DeployAction(context).IsInstalled(zip));

            var removed = new RemoveAction(context).Remove(zip);

            Assert.IsTrue(removed.Success, removed.Message);
            Assert.IsFalse(Directory.Exists(physicalPath));
            using (var serverManager = new ServerManager())
            {
                Assert.IsNull(serverManager.Sites["Test.Site"].Applications["/App"]);
                Assert.IsNotNull(serverManager.ApplicationPools["TestPool"], "the site's root application still runs in it");
            }
        }

        [TestMethod]
        public void RemoveThatFailsToRemoveTheApplicationKeepsItsPackageInformation()
        {
            // RemoveIisApp throws the IOException a locked file would, so the removal fails at its
            // IIS step.
            var iis = new Mock<IIisManager>();
            iis.Setup(m => m.RemoveIisApp(It.IsAny<IisAppConfig>())).Throws(new IOException("The process cannot access the file because it is being used by another process."));
            var installations = new Mock<IInstallationRepository>();

            // This constructor takes the IIS manager, endpoint, installation and operational
            // service dependencies from the caller, which is how the failing IIS mock gets in.
            var removed = new RemoveAction(CreateContext(), iis.Object, Mock.Of<IEndpointRepository>(), installations.Object, Mock.Of<IOperationalWsGateway>())
                .Remove(CreatePackage());

            Assert.IsFalse(removed.Success);
            // The failed IIS step must leave the installation repository untouched, so
            // RemovePackage is expected never to be called.
            installations.Verify(r => r.RemovePackage(It.IsAny<string>(), It.IsAny<string>()), Times.Never());
        }
    }
}

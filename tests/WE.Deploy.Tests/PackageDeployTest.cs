/*
 * Drives the IIS deploy steps one at a time on a real zip, checking each step's result, and then
 * removes the application through RemoveAction. Init points ServerManager at files under a
 * per-test root and writes the Test.Site definition. CreatePackage builds the zip, and
 * CreateEnvironment builds the environment XML that InstallationConfigParser and LocalConfigAction
 * read. The IisManager writes follow the order pool, site, application, and removal is checked
 * through both the manager and a new ServerManager.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Microsoft.Web.Administration;
using WE.Deploy.Actions;
using WE.Deploy.DAL;
using WE.Deploy.Entities;

namespace WE.Deploy.Tests
{
    /// <summary>
    /// The steps DeployAction takes for an IIS application, on a real package zip: read its
    /// installation.config for this environment, unzip into the application folder, expand
    /// local.config and write the pool, site and application into the IIS stand-in; then
    /// RemoveAction takes it away again. No configuration service is set up, so package
    /// information and endpoints are skipped as the actions do then.
    /// </summary>
    [TestClass]
    public class PackageDeployTest
    {
        /// <summary>
        /// Names the site, path and role but no pool, so the site's pool is used. Anonymous
        /// authentication is listed as disabled.
        /// </summary>
        private const string InstallationConfig = @"<IisApp>
  <Type>IisApplication</Type><Site>Test.Site</Site><Path>/App</Path>
  <Roles><Role>Core</Role></Roles>
  <AuthenticationMethods><AuthenticationMethod Type=""Anonymous"" Enabled=""false"" /></AuthenticationMethods>
</IisApp>";

        private string _root;

        [TestInitialize]
        public void Init()
        {
            _root = Path.Combine(Path.GetTempPath(), "we-deploy-package-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(_root, "Configuration", "Iis", "Sites"));
            // Set before any ServerManager is created, so IIS state lives under the root and is
            // deleted with it.
            Environment.SetEnvironmentVariable(ServerManager.FolderVariable, Path.Combine(_root, "iis"));
            // Two bindings, http on 8080 and https on 8443. The NoSsl site type in the environment
            // is what drops the https one.
            File.WriteAllText(Path.Combine(_root, "Configuration", "Iis", "Sites", "Test.Site.xml"),
                "<IisSite><AppPool>TestPool</AppPool><Bindings><Binding Type=\"http\" BindingInformation=\"8080\" /><Binding Type=\"https\" BindingInformation=\"8443\" /></Bindings></IisSite>");
        }

        [TestCleanup]
        public void Cleanup()
        {
            // Cleared first because the variable is process-wide and must not point at a deleted
            // folder for the next test.
            Environment.SetEnvironmentVariable(ServerManager.FolderVariable, null);
            Directory.Delete(_root, true);
        }

        private string CreatePackage()
        {
            var zipPath = Path.Combine(_root, "WE.Test.zip");
            using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                // Writes one text entry and disposes its writer before the next entry is created,
                // since a zip archive in create mode allows only one open entry at a time.
                void Add(string name, string text)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                    {
                        writer.Write(text);
                    }
                }

                Add("installation.config", InstallationConfig);
                Add("web.config", "<configuration />");
                Add("bin/WE.Test.dll", "binary");
                // The sample holds a [MetaUri] token, which LocalConfigAction replaces with the
                // environment variable of that name.
                Add("local.config.sample", "<appSettings><add key=\"MetaService\" value=\"[MetaUri]/meta\" /></appSettings>");
            }
            return zipPath;
        }

        private XmlEnvironmentConfigRepository CreateEnvironment()
        {
            var environment = new XDocument(new XElement("Configuration",
                new XElement("Roles", new XElement("Role", "Core")),
                new XElement("Path", new XElement("Root", _root), new XElement("IisSite", Path.Combine(_root, "sites"))),
                new XElement("SiteTypes", new XElement("SiteType", new XElement("Site", "Test.Site"), new XElement("SiteType", "NoSsl"))),
                new XElement("Variables", new XElement("MetaUri", "http://meta.example"))));
            return new XmlEnvironmentConfigRepository(environment, "Domain1");
        }

        [TestMethod]
        public void DeploysAndRemovesIisApplicationFromPackage()
        {
            var environment = CreateEnvironment();
            var parser = new InstallationConfigParser(environment, new IisConfigRepositoryXml(environment, Path.Combine(_root, "Configuration", "Iis")));
            var iis = new IisManager(null);
            var zipPath = CreatePackage();

            IisAppConfig appConfig;
            using (var unzip = new UnzipAction(zipPath, null))
            {
                appConfig = parser.Parse("WE.Test", unzip.ReadTextFile(PackageActionBase.InstallationConfigName));
                // The physical path is the IisSite root, then the site name, then the application
                // path without its slash: sites/Test.Site/App.
                Assert.AreEqual(Path.Combine(_root, "sites", "Test.Site", "App"), appConfig.PhysicalPath);
                Assert.AreEqual("TestPool", appConfig.AppPool, "the site's pool");
                Assert.AreEqual("*:8080:", appConfig.SiteConfig.Bindings.Single().BindingInformation, "NoSsl site keeps http only");

                var unzipped = unzip.Unzip(appConfig.PhysicalPath);
                // All four zip entries land in the application folder, installation.config and
                // local.config.sample included.
                Assert.AreEqual(4, unzipped.FilesExtracted.Count);
            }

            new LocalConfigAction(environment).ExpandLocalConfigSample(appConfig.PhysicalPath);
            StringAssert.Contains(File.ReadAllText(Path.Combine(appConfig.PhysicalPath, "local.config")), "http://meta.example/meta");

            iis.WriteIisAppPoolConfig(appConfig.AppPool, appConfig.AppPoolConfig, false, _root);
            iis.WriteIisSiteConfig(appConfig.Site, appConfig.SiteConfig);
            iis.WriteIisAppConfig(appConfig, environment.LoadBalancerWithSslTermination);

            using (var serverManager = new ServerManager())
            {
                var application = serverManager.Sites["Test.Site"].Applications["/App"];
                Assert.AreEqual(appConfig.PhysicalPath, application.VirtualDirectories["/"].PhysicalPath);
                Assert.AreEqual("TestPool", application.ApplicationPoolName);
                Assert.IsNotNull(serverManager.ApplicationPools["TestPool"]);
            }

            // RemoveAction receives only this context and the zip path, so it has to work out
            // which application to remove from those two.
            var context = new DeployContext(new PRIVITIA.Welfare.Common.ExecutionContext()) { EnvironmentConfigRepository = environment, InstallationConfigParser = parser };
            var removed = new RemoveAction(context).Remove(zipPath);

            Assert.IsTrue(removed.Success, removed.Message);
            // The application folder is deleted along with the IIS entry.
            Assert.IsFalse(Directory.Exists(appConfig.PhysicalPath));
            Assert.IsFalse(iis.IsInstalled(appConfig));
            using (var serverManager = new ServerManager())
            {
                Assert.IsNull(serverManager.Sites["Test.Site"].Applications["/App"]);
                Assert.IsNotNull(serverManager.ApplicationPools["TestPool"], "the site's root application still runs in it");
            }
        }

        [TestMethod]
        public void PackageWithoutInstallationConfigHasNone()
        {
            var zipPath = Path.Combine(_root, "empty.zip");
            // An archive with no entries at all.
            using (ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
            }

            using (var unzip = new UnzipAction(zipPath, null))
            {
                // ReadTextFile returns null for an entry the zip lacks, rather than throwing.
                Assert.IsNull(unzip.ReadTextFile(PackageActionBase.InstallationConfigName));
            }
        }
    }
}

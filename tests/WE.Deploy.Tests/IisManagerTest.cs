/*
 * Exercises IisManager against IIS configuration held in a per-test folder, to which ServerManager
 * is pointed through an environment variable. Each test writes pools, sites and applications
 * through the manager in the order pool, site, application. It then reads them back with a new
 * ServerManager or through the manager's own queries, so the checks see what was written to the
 * files.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Microsoft.Web.Administration;
using WE.Deploy.Actions;
using WE.Deploy.Entities;

namespace WE.Deploy.Tests
{
    [TestClass]
    public class IisManagerTest
    {
        private string _folder;

        [TestInitialize]
        public void Init()
        {
            _folder = Path.Combine(Path.GetTempPath(), "we-deploy-iis-" + Guid.NewGuid().ToString("N"));
            // Init only names the folder and creates nothing, which is why Cleanup first checks
            // that the folder exists.
            Environment.SetEnvironmentVariable(ServerManager.FolderVariable, _folder);
        }

        [TestCleanup]
        public void Cleanup()
        {
            Environment.SetEnvironmentVariable(ServerManager.FolderVariable, null);
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        /// <summary>
        /// The application runs in its own pool, AppPool, which differs from the site's SitePool so
        /// the tests can tell the two apart. It also has Windows authentication turned on.
        /// </summary>
        private IisAppConfig CreateApp()
        {
            var site = new IisSiteConfig { AppPool = "SitePool", Path = Path.Combine(_folder, "site") };
            site.Bindings.Add(new IisSiteBindingConfig { Type = "http", BindingInformation = "8080" });
            return new IisAppConfig
            {
                Site = "Test.Site",
                Path = "/App",
                AppPool = "AppPool",
                PhysicalPath = Path.Combine(_folder, "site", "App"),
                SiteConfig = site,
                AppPoolConfig = new IisAppPoolConfig { Name = "AppPool", IdleTimeout = "00:30:00" },
                AuthenticationMethods = { new IisAuthenticationConfig { Type = IisAuthenticationMethod.Windows } }
            };
        }

        [TestMethod]
        public void WritesPoolSiteAndApplicationThatALaterRunReads()
        {
            var app = CreateApp();
            var manager = new IisManager(null);

            Assert.IsTrue(manager.WriteIisAppPoolConfig(app.AppPool, app.AppPoolConfig, false, _folder));
            Assert.IsTrue(manager.WriteIisSiteConfig(app.Site, app.SiteConfig));
            Assert.IsTrue(manager.WriteIisAppConfig(app, false));
            // The bool result reports a change, and writing identical settings again reports none.
            Assert.IsFalse(manager.WriteIisAppConfig(app, false), "nothing changes the second time");

            using (var serverManager = new ServerManager())
            {
                var site = serverManager.Sites["Test.Site"];
                // The binding given as just "8080" is stored in IIS form: address *, port 8080,
                // empty host name.
                Assert.AreEqual("*:8080:", site.Bindings.Single().BindingInformation);
                Assert.AreEqual("AppPool", site.Applications["/App"].ApplicationPoolName);
                // The IdleTimeout string "00:30:00" is read back as a TimeSpan of 30 minutes.
                Assert.AreEqual(TimeSpan.FromMinutes(30), serverManager.ApplicationPools["AppPool"].ProcessModel.IdleTimeout);
                var windows = serverManager.GetApplicationHostConfiguration()
                    .GetSection("system.webServer/security/authentication/windowsAuthentication", "Test.Site/App");
                Assert.AreEqual("true", windows["enabled"]);
            }

            Assert.IsTrue(manager.IsInstalled(app));
            // GetPhysicalPath takes the application path without its leading slash: "App" for
            // "/App".
            Assert.AreEqual(app.PhysicalPath, manager.GetPhysicalPath("Test.Site", "App"));
        }

        [TestMethod]
        public void RemovingTheLastApplicationOfAPoolRemovesThePool()
        {
            var app = CreateApp();
            var manager = new IisManager(null);
            manager.WriteIisAppPoolConfig(app.AppPool, app.AppPoolConfig, false, _folder);
            manager.WriteIisSiteConfig(app.Site, app.SiteConfig);
            manager.WriteIisAppConfig(app, false);

            Assert.IsTrue(manager.RemoveIisApp(app));
            // A second removal finds nothing and reports false.
            Assert.IsFalse(manager.RemoveIisApp(app));

            using (var serverManager = new ServerManager())
            {
                // AppPool served only /App, so it goes with it, while the site keeps its root
                // application.
                Assert.IsNull(serverManager.ApplicationPools["AppPool"]);
                Assert.IsNotNull(serverManager.Sites["Test.Site"].Applications["/"]);
            }
            Assert.IsFalse(manager.IsInstalled(app));
        }

        [TestMethod]
        public void ServicesThumbprintIsTakenFromSitesOtherThanTheDefault()
        {
            var manager = new IisManager(null);
            foreach (var name in new[] { "Default Web Site", "Services" })
            {
                var site = new IisSiteConfig { AppPool = "Pool", Path = Path.Combine(_folder, name) };
                // The first hash byte is the site name's length, so the expected thumbprints
                // follow by arithmetic. "Default Web Site" has 16 characters, 0x10, giving "10AB";
                // "Services" has 8, giving "08AB", in upper-case hex.
                site.Bindings.Add(new IisSiteBindingConfig { Type = "https", BindingInformation = name == "Services" ? "8443" : "443", CertificateHash = new byte[] { (byte)name.Length, 0xAB } });
                manager.WriteIisSiteConfig(name, site);
            }

            Assert.AreEqual("10AB", manager.GetThumbprint("Default Web Site"));
            Assert.AreEqual("08AB", manager.GetThumbprintForServices());
        }

        [TestMethod]
        public void RecyclesOnlyMatchingPools()
        {
            var manager = new IisManager(null);
            manager.WriteIisAppPoolConfig("Web", new IisAppPoolConfig(), false, _folder);
            manager.WriteIisAppPoolConfig("Houston", new IisAppPoolConfig(), false, _folder);

            // The pattern matches only names that contain no "Houston", so of the two pools only
            // Web is recycled, and the method returns the names it recycled.
            CollectionAssert.AreEqual(new[] { "Web" }, manager.RecycleApplicationPools("^((?!Houston).)*$").ToList());
        }
    }
}

/*
 * Runs DeployAction.Deploy end to end on zip packages built on the fly, inside a per-test
 * temporary root, with the sc.exe beside the test binaries keeping its service records in
 * services.xml under that root. Init points the static ServiceManager.ScPath and the
 * SC_STANDIN_FOLDER variable at this setup. Cleanup restores the previous path, clears the
 * variable and deletes the root; because both settings are process-wide, the tests rely on running
 * one at a time. Each test builds a package with CreatePackage and deploys it through a
 * DeployAction over CreateContext. It then checks results through ServiceManager.GetState and the
 * raw records read by StandInService.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Data.Configuration;
using WE.Deploy.Actions;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Gateways;

namespace WE.Deploy.Tests
{
    /// <summary>
    /// WindowsService and TopShelfService packages deployed by DeployAction.Deploy (as 015's IisManager calls it), with
    /// ServiceManager.ScPath at the sc stand-in (stubs/Sc, copied beside the tests as sc.exe), whose
    /// services live in a file under SC_STANDIN_FOLDER.
    /// </summary>
    [TestClass]
    public class WindowsServiceDeployTest
    {
        /// <summary>
        /// Written as the package's Name and used in every lookup; multi-domain instances append
        /// $domain to it.
        /// </summary>
        private const string ServiceName = "WE.TestService";

        /// <summary>
        /// A GUID-named folder per test, so files left by an earlier or failed run cannot affect
        /// this one.
        /// </summary>
        private string _root;
        /// <summary>
        /// Holds the ScPath in force before Init, so Cleanup can put it back for code outside this
        /// class.
        /// </summary>
        private string _previousScPath;

        [TestInitialize]
        public void Init()
        {
            _root = Path.Combine(Path.GetTempPath(), "we-deploy-service-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_root);
            // Must be set before any ServiceManager call, because it decides where services.xml is
            // written and read.
            Environment.SetEnvironmentVariable("SC_STANDIN_FOLDER", Path.Combine(_root, "scm"));
            _previousScPath = ServiceManager.ScPath;
            ServiceManager.ScPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sc.exe");
        }

        [TestCleanup]
        public void Cleanup()
        {
            ServiceManager.ScPath = _previousScPath;
            Environment.SetEnvironmentVariable("SC_STANDIN_FOLDER", null);
            // The recursive delete removes unzipped files and service records together.
            Directory.Delete(_root, true);
        }

        /// <summary>Without domains, the configuration service is the one not set up; with them, one that lists them.</summary>
        private DeployAction CreateDeployAction(params string[] domains)
        {
            return new DeployAction(CreateContext(domains));
        }

        private DeployContext CreateContext(string[] domains)
        {
            // The Core role matches the package's Roles, and the WindowsService path under _root
            // is where Executable expects the unzipped files.
            var environment = new XmlEnvironmentConfigRepository(new XDocument(new XElement("Configuration",
                new XElement("Roles", new XElement("Role", "Core")),
                new XElement("Path", new XElement("Root", _root), new XElement("WindowsService", Path.Combine(_root, "services"))))), "Domain1");
            var context = new DeployContext(new ExecutionContext())
            {
                EnvironmentConfigRepository = environment,
                InstallationConfigParser = new InstallationConfigParser(environment, new IisConfigRepositoryXml(environment, Path.Combine(_root, "Configuration", "Iis")))
            };
            // ConfigurationManager is set only when domains are given; each mocked domain returns
            // one id as DomainId, in input order.
            if (domains.Length > 0)
            {
                var configuration = new Mock<IConfigurationManager>();
                configuration.Setup(c => c.ListDomains()).Returns(domains.Select(id => Mock.Of<IConfigurationDomain>(d => d.DomainId == id)).ToList());
                context.ConfigurationManager = configuration.Object;
            }
            return context;
        }

        private string CreatePackage(string name, string binary, string oldName = null, bool multiDomainTopShelf = false)
        {
            var zipPath = Path.Combine(_root, "WE.TestService.zip");
            // ZipArchiveMode.Create fails on an existing file, and every package uses the same
            // path, so any earlier zip is deleted first.
            File.Delete(zipPath);
            using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(zip.CreateEntry("installation.config").Open()))
                {
                    // installation.config is one IisApp element. A null name omits <Name>
                    // entirely, which is the failure case, and oldName adds an OldNames list.
                    // multiDomainTopShelf switches Type to TopShelfService and adds an
                    // OperationalWs section whose Path carries a [Domain] placeholder.
                    writer.Write("<IisApp>" + (multiDomainTopShelf ? "<Type>TopShelfService</Type><MultiDomain>true</MultiDomain><OperationalWs><Path>http://localhost/[Domain]/Operational</Path><Installation>DomainSpecific</Installation></OperationalWs>" : "<Type>WindowsService</Type>") + (name == null ? "" : "<Name>" + name + "</Name>")
                        + "<DisplayName>WE Test Service</DisplayName><Executable>WE.TestService.exe</Executable><Roles><Role>Core</Role></Roles>"
                        + (oldName == null ? "" : "<OldNames><OldName>" + oldName + "</OldName></OldNames>") + "</IisApp>");
                }
                using (var writer = new StreamWriter(zip.CreateEntry("WE.TestService.exe").Open()))
                {
                    // The executable entry is plain text, so tests tell versions apart by reading
                    // it back.
                    writer.Write(binary);
                }
                if (multiDomainTopShelf)
                {
                    // A local.config with an empty Domain setting is added only for multi-domain
                    // TopShelf packages.
                    using (var writer = new StreamWriter(zip.CreateEntry("local.config").Open()))
                    {
                        writer.Write("<appSettings><add key=\"Domain\" value=\"\" /></appSettings>");
                    }
                }
            }
            return zipPath;
        }

        private string Executable => Path.Combine(_root, "services", "WE.TestService", "WE.TestService.exe");

        /// <summary>The stand-in's record of a service (what sc queryex would show on Windows).</summary>
        private XElement StandInService(string name)
        {
            // Reloads services.xml on each call; SingleOrDefault gives null for an absent name and
            // throws if a name is recorded twice.
            return XDocument.Load(Path.Combine(_root, "scm", "services.xml")).Root.Elements("service").SingleOrDefault(s => (string)s.Attribute("name") == name);
        }

        [TestMethod]
        public void DeployUnzipsCreatesAndStartsTheService()
        {
            var result = CreateDeployAction().Deploy(CreatePackage(ServiceName, "v1"));

            Assert.IsTrue(result.Success, result.Message);
            Assert.AreEqual("v1", File.ReadAllText(Executable));
            Assert.AreEqual(ServiceState.Running, new ServiceManager(ScmAccessRights.AllAccess).GetState(ServiceName));
            Assert.AreEqual(Executable, (string)StandInService(ServiceName).Attribute("binPath"));
            // "auto" confirms the service was registered to start automatically.
            Assert.AreEqual("auto", (string)StandInService(ServiceName).Attribute("start"));
        }

        [TestMethod]
        public void RedeployStopsReplacesTheFilesAndStartsAgain()
        {
            CreateDeployAction().Deploy(CreatePackage(ServiceName, "v1"));
            // The pid is kept to prove that the redeploy restarted the process and did not just
            // replace files under a running one.
            var firstProcess = (int)StandInService(ServiceName).Attribute("pid");

            var result = CreateDeployAction().Deploy(CreatePackage(ServiceName, "v2"));

            Assert.IsTrue(result.Success, result.Message);
            Assert.AreEqual("v2", File.ReadAllText(Executable));
            Assert.AreEqual(ServiceState.Running, new ServiceManager(ScmAccessRights.AllAccess).GetState(ServiceName));
            Assert.AreNotEqual(firstProcess, (int)StandInService(ServiceName).Attribute("pid"), "stopped and started again");
        }

        [TestMethod]
        public void DeployUnderANewNameRemovesTheOldService()
        {
            CreateDeployAction().Deploy(CreatePackage("WE.OldService", "v1"));

            CreateDeployAction().Deploy(CreatePackage(ServiceName, "v2", "WE.OldService"));

            var manager = new ServiceManager(ScmAccessRights.AllAccess);
            Assert.AreEqual(ServiceState.NotInstalled, manager.GetState("WE.OldService"));
            Assert.AreEqual(ServiceState.Running, manager.GetState(ServiceName));
        }

        [TestMethod]
        public void RedeployOfAMultiDomainTopShelfServiceConfiguresAndStartsEachInstance()
        {
            // Both instances are installed up front, so Deploy meets already registered services.
            var manager = new ServiceManager(ScmAccessRights.AllAccess);
            var domains = new[] { "Domain1", "Domain2" };
            foreach (var domain in domains)
            {
                // as an earlier deploy left them: TopShelf names each instance name$instance
                manager.Install(ServiceName + "$" + domain, "WE Test Service", Path.Combine(_root, "services", domain, "WE.TestService", "WE.TestService.exe"), ServiceBootFlag.AutoStart);
            }

            // operationalWs: false keeps Deploy from installing the operational service, so only
            // service handling is tested. Each instance must end up running, with its display name
            // suffixed " (Instance: domain)".
            var result = CreateDeployAction(domains).Deploy(CreatePackage(ServiceName, "v2", multiDomainTopShelf: true), operationalWs: false);

            Assert.IsTrue(result.Success, result.Message);
            foreach (var domain in domains)
            {
                Assert.AreEqual(ServiceState.Running, manager.GetState(ServiceName + "$" + domain));
                Assert.AreEqual("WE Test Service (Instance: " + domain + ")", (string)StandInService(ServiceName + "$" + domain).Attribute("displayName"));
            }
        }

        [TestMethod]
        public void AMultiDomainDeployFailsWhenAnEarlierDomainsOperationalInstallFails()
        {
            var manager = new ServiceManager(ScmAccessRights.AllAccess);
            var domains = new[] { "Domain1", "Domain2" };
            foreach (var domain in domains)
            {
                manager.Install(ServiceName + "$" + domain, "WE Test Service", Path.Combine(_root, "services", domain, "WE.TestService", "WE.TestService.exe"), ServiceBootFlag.AutoStart);
            }
            var gateway = new Mock<IOperationalWsGateway>();
            // Fails only for a config whose Path contains /Domain1/, which matches once the
            // package's [Domain] placeholder is replaced with Domain1. Domain2 succeeds, yet the
            // whole deploy must fail and carry the failed step's message.
            gateway.Setup(g => g.Install(It.IsAny<OperationalWsConfig>(), It.IsAny<string>(), It.IsAny<DatabaseSourceAndAdminCredentials>(), It.IsAny<bool>()))
                .Returns((OperationalWsConfig config, string domainId, DatabaseSourceAndAdminCredentials credentials, bool force) => config.Path.Contains("/Domain1/")
                    ? new OperationalWsResult { Success = false, Steps = { new OperationalWsResultStep { Name = "Install", Message = "Domain1 refused", State = OperationalWsResultState.Failed } } }
                    : new OperationalWsResult { Success = true });

            // The IIS manager, endpoint and installation repositories are empty mocks, so only the
            // gateway decides the outcome.
            var result = new DeployAction(CreateContext(domains), Mock.Of<IIisManager>(), gateway.Object, Mock.Of<IEndpointRepository>(), Mock.Of<IInstallationRepository>())
                .Deploy(CreatePackage(ServiceName, "v2", multiDomainTopShelf: true));

            Assert.IsFalse(result.Success);
            Assert.AreEqual("Domain1 refused", result.Message);
        }

        [TestMethod]
        public void PackageWithoutServiceNameFails()
        {
            // A missing Name throws exactly DeployWindowsServiceException, not a subclass and not
            // a failed result, with "FAILED 123" in its message. The executable check shows that
            // the failure comes before anything is unzipped.
            var error = Assert.ThrowsExactly<DeployWindowsServiceException>(() => CreateDeployAction().Deploy(CreatePackage(null, "v1")));

            StringAssert.Contains(error.Message, "FAILED 123");
            Assert.IsFalse(File.Exists(Executable), "nothing unzipped");
        }
    }
}

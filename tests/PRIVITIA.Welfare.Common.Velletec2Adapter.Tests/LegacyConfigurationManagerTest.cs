/*
 * Each test gets a fresh temporary folder holding a small meta file, which Initialize sets as the
 * static MetaServiceUri of the legacy ConfigurationManager. The tests therefore share that static
 * state and depend on Initialize running before each one, while Cleanup deletes the folder.
 * Readers come from LegacyConfigurationManager and address values by dotted paths of element names
 * below the Meta root. One test instead hosts a MetaServiceServer on a free loopback port over a
 * MetaStore seeded from the file. It compares a domain's reader with and without system fallback.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using MetaService;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using PRIVITIA.Welfare.Common.Velletec2Adapter.Configuration;
using Velletec.MetaService.Client.Abstractions;
using LegacyConfigurationManagerOf001 = PRIVITIA.Welfare.Common.Configuration.ConfigurationManager;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Tests
{
    /// <summary>
    /// Values of 001's configuration source (a meta xml file as file:// MetaServiceUri) read
    /// through the Velletec IConfigurationManager and IConfigurationReader of the adapter.
    /// </summary>
    [TestClass]
    public class LegacyConfigurationManagerTest
    {
        /// <summary>
        /// "Common.Test.Name" holds "Welfare" at level 3 (Common, Test, Name), and
        /// "Common.Test.Servers" has two Server children one level below it.
        /// </summary>
        const string Meta = "<Meta><Common><Test><Name>Welfare</Name>" +
            "<Servers><Server>alpha</Server><Server>beta</Server></Servers></Test></Common></Meta>";

        string _directory;

        [TestInitialize]
        public void Initialize()
        {
            _directory = Path.Combine(Path.GetTempPath(), "adaptercfg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_directory);
            string meta = Path.Combine(_directory, "meta.xml");
            File.WriteAllText(meta, Meta);
            // Both static settings are set again for every test, because
            // AnObjectIsReadFromTheValuesOfItsReader moves MetaServiceUri to a server, and other
            // test classes set them too.
            LegacyConfigurationManagerOf001.MetaServiceLocal = null;
            LegacyConfigurationManagerOf001.MetaServiceUri = new Uri(meta);
        }

        [TestCleanup]
        public void Cleanup() => Directory.Delete(_directory, true);

        /// <summary>
        /// Builds a new manager each time and asks for the reader of the system domain id that the
        /// manager itself reports.
        /// </summary>
        static Task<IConfigurationReader> GetSystemReaderAsync()
        {
            IConfigurationManager manager = new LegacyConfigurationManager();
            return manager.GetReaderAsync(manager.SystemDomainId);
        }

        [TestMethod]
        public async Task AValueOfTheMetaFileIsReadThroughTheVelletecReader()
        {
            IConfigurationReader reader = await GetSystemReaderAsync();

            var (found, name) = await reader.TryGetStringAsync("Common.Test.Name");
            IConfigurationItem item = await reader.GetItemAsync("Common.Test.Name");

            Assert.IsTrue(found);
            Assert.AreEqual("Welfare", name);
            Assert.AreEqual("Name", item.Name);
            Assert.AreEqual(3, item.Level);
        }

        [TestMethod]
        public async Task MissingKeysAreReportedByTryAndThrownByGet()
        {
            IConfigurationReader reader = await GetSystemReaderAsync();

            // A missing key is reported as (false, null) and as false by ContainsKeyAsync, while
            // GetItemAsync throws ArgumentException instead of returning null.
            Assert.AreEqual((false, (string)null), await reader.TryGetStringAsync("Common.Test.Missing"));
            Assert.IsFalse(await reader.ContainsKeyAsync("Common.Test.Missing"));
            await Assert.ThrowsExactlyAsync<ArgumentException>(() => reader.GetItemAsync("Common.Test.Missing"));
        }

        [TestMethod]
        public async Task TheItemsBelowAKeyAreOneLevelDeep()
        {
            IConfigurationReader reader = await GetSystemReaderAsync();

            // Depth 1 yields the two Server values in document order.
            var items = await reader.GetItemsAsync("Common.Test.Servers", 1, false);

            CollectionAssert.AreEqual(new[] { "alpha", "beta" }, items.Select(i => i.Value).ToArray());
            // Any depth beyond 1 throws NotImplementedException.
            await Assert.ThrowsExactlyAsync<NotImplementedException>(() => reader.GetItemsAsync("Common.Test.Servers", 2, false));
        }

        /// <summary>
        /// GetAsync at "Common.Test" fills Name from the value "Common.Test.Name".
        /// </summary>
        public class TestSettings
        {
            public string Name { get; set; }
        }

        [TestMethod]
        public async Task AnObjectIsReadFromTheValuesOfItsReader()
        {
            // the meta-service stand-in (API version 4 reads a domain's own values), with the system's values only
            File.WriteAllText(Path.Combine(_directory, "seed.xml"), Meta.Replace("<Common>",
                "<Common><Services><MetaService><ApiVersion ValueType=\"Int\">4</ApiVersion></MetaService></Services>"));
            // The store is seeded with the meta file plus ApiVersion 4. The domain cust1 is
            // created with no values of its own, so any value read for it must come from the
            // system.
            MetaStore store = new MetaStore();
            store.LoadMetaXml(Path.Combine(_directory, "seed.xml"));
            store.CreateDomain(new CreateDomainRequest { DomainId = "cust1", DomainName = "Customer 1", DefaultCulture = "sv-SE" });
            // Port 0 lets the system pick a free port. The listener is stopped at once so that the
            // server can bind the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (MetaServiceServer server = new MetaServiceServer(port, store))
            {
                // Replaces the file URI set in Initialize with the server's URI. New managers
                // created after this line read from the server.
                LegacyConfigurationManagerOf001.MetaServiceUri = server.MetaServiceUri;
                IConfigurationManager manager = new LegacyConfigurationManager();
                IConfigurationReader withFallback = await manager.GetReaderAsync("cust1");
                IConfigurationReader domainOnly = await manager.GetReaderAsync("cust1", systemFallback: false);

                // With fallback, the system's Name is found for cust1.
                Assert.AreEqual("Welfare", (await withFallback.GetAsync<TestSettings>("Common.Test")).Name);
                Assert.IsFalse(await domainOnly.ContainsKeyAsync("Common.Test.Name"));
                // Without fallback, the key is absent, and GetAsync still returns an object, with
                // Name left null instead of throwing.
                Assert.IsNull((await domainOnly.GetAsync<TestSettings>("Common.Test")).Name);
            }
        }

        [TestMethod]
        public async Task DomainsAreListedAndGotAsVelletecDomains()
        {
            IConfigurationManager manager = new LegacyConfigurationManager();

            // This test runs against the file source from Initialize, not the server.
            var domains = (await manager.ListDomainsAsync()).ToArray();
            var domain = await manager.GetDomainAsync("cust1");
            var (found, same) = await manager.TryGetDomainAsync("cust1");

            // Only the system domain is listed, yet GetDomainAsync and TryGetDomainAsync both
            // return a domain carrying the requested id "cust1".
            CollectionAssert.AreEqual(new[] { manager.SystemDomainId }, domains.Select(d => d.DomainId).ToArray());
            Assert.AreEqual("cust1", domain.DomainId);
            Assert.IsTrue(found);
            Assert.AreEqual("cust1", same.DomainId);
        }
    }
}

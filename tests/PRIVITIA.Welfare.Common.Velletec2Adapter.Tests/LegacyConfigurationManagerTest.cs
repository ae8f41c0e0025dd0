using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.VisualStudio.TestTools.UnitTesting;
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
            LegacyConfigurationManagerOf001.MetaServiceLocal = null;
            LegacyConfigurationManagerOf001.MetaServiceUri = new Uri(meta);
        }

        [TestCleanup]
        public void Cleanup() => Directory.Delete(_directory, true);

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

            Assert.AreEqual((false, (string)null), await reader.TryGetStringAsync("Common.Test.Missing"));
            Assert.IsFalse(await reader.ContainsKeyAsync("Common.Test.Missing"));
            await Assert.ThrowsExactlyAsync<ArgumentException>(() => reader.GetItemAsync("Common.Test.Missing"));
        }

        [TestMethod]
        public async Task TheItemsBelowAKeyAreOneLevelDeep()
        {
            IConfigurationReader reader = await GetSystemReaderAsync();

            var items = await reader.GetItemsAsync("Common.Test.Servers", 1, false);

            CollectionAssert.AreEqual(new[] { "alpha", "beta" }, items.Select(i => i.Value).ToArray());
            await Assert.ThrowsExactlyAsync<NotImplementedException>(() => reader.GetItemsAsync("Common.Test.Servers", 2, false));
        }

        [TestMethod]
        public async Task DomainsAreListedAndGotAsVelletecDomains()
        {
            IConfigurationManager manager = new LegacyConfigurationManager();

            var domains = (await manager.ListDomainsAsync()).ToArray();
            var domain = await manager.GetDomainAsync("cust1");
            var (found, same) = await manager.TryGetDomainAsync("cust1");

            CollectionAssert.AreEqual(new[] { manager.SystemDomainId }, domains.Select(d => d.DomainId).ToArray());
            Assert.AreEqual("cust1", domain.DomainId);
            Assert.IsTrue(found);
            Assert.AreEqual("cust1", same.DomainId);
        }
    }
}

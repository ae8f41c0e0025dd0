using System;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Tests
{
    /// <summary>
    /// Reads configuration values through ConfigurationManager from meta xml files (file:// MetaServiceUri).
    /// </summary>
    [TestClass]
    public class ConfigurationTest
    {
        const string Meta = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Meta>
  <Common>
    <Test>
      <Name>Welfare</Name>
      <Enabled>true</Enabled>
      <Port>8080</Port>
      <Servers><Server>alpha</Server><Server>beta</Server></Servers>
    </Test>
    <Features><Help>True</Help></Features>
  </Common>
  <Public><Address><portal>http://portal.example</portal></Address></Public>
</Meta>";

        string _directory;

        [TestInitialize]
        public void Initialize()
        {
            _directory = Path.Combine(Path.GetTempPath(), "cfgtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_directory);
            ConfigurationManager.MetaServiceLocal = null;
            ConfigurationManager.MetaServiceUri = WriteMeta("meta.xml", Meta);
        }

        [TestCleanup]
        public void Cleanup()
        {
            ConfigurationManager.MetaServiceLocal = null;
            Directory.Delete(_directory, true);
        }

        Uri WriteMeta(string name, string xml)
        {
            string path = Path.Combine(_directory, name);
            File.WriteAllText(path, xml);
            return new Uri(path);
        }

        [TestMethod]
        public void ReadsValuesOfAMetaFile()
        {
            IConfigurationReader2 reader = ConfigurationManager.Instance.GetReader(ConfigurationManager.SystemDomainId);

            Assert.AreEqual("Welfare", reader.ReadString("Common.Test.Name"));
            Assert.IsTrue(reader.ReadBool("Common.Test.Enabled"));
            Assert.AreEqual(8080, reader.ReadInt("Common.Test.Port"));
            Assert.IsTrue(ConfigurationManager.IsFileScheme);
        }

        [TestMethod]
        public void ReadsValuesOfAnEmbeddedMetaResource()
        {
            ConfigurationManager.MetaServiceUri = new Uri("res://PRIVITIA.Welfare.Common.Tests/ConfigurationMeta.xml");

            Assert.AreEqual("Embedded", ConfigurationManager.Instance.GetReader("*").ReadString("Common.Test.Name"));
        }

        [TestMethod]
        public void RepeatedElementsBecomeANumberedList()
        {
            ConfigurationItem servers = ConfigurationManager.GetReader("*")["Common.Test.Servers"];

            CollectionAssert.AreEqual(new[] { "1", "2" }, servers.Items.Select(i => i.Name).ToArray());
            CollectionAssert.AreEqual(new[] { "alpha", "beta" }, servers.Items.Select(i => i.GetString()).ToArray());
        }

        [TestMethod]
        public void MissingKeysAreReportedByTryAndThrownByIndexer()
        {
            IConfigurationReader2 reader = ConfigurationManager.Instance.GetReader("customer", null);

            Assert.IsFalse(reader.TryGetString("Common.Test.Missing", out string value));
            Assert.IsNull(value);
            Assert.IsFalse(reader.TryGetInt("Common.Test.Name", out int notANumber));
            Assert.IsFalse(reader.ContainsKey("Common.Test.Missing"));
            Assert.ThrowsExactly<InvalidKeyException>(() => { var item = reader["Common.Test.Missing"]; });
        }

        [TestMethod]
        public void LocalSettingsOverrideTheMetaService()
        {
            ConfigurationManager.MetaServiceLocal = WriteMeta("local.xml", "<Meta><Common><Test><Name>Local</Name></Test></Common></Meta>");
            ConfigurationManager.Reset();

            IConfigurationReader2 reader = ConfigurationManager.Instance.GetReader("*");

            Assert.AreEqual("Local", reader.ReadString("Common.Test.Name"));
            Assert.AreEqual(8080, reader.ReadInt("Common.Test.Port"));
        }

        [TestMethod]
        public void ResolvesMakAddressesAndFeatures()
        {
            IConfigurationReader2 reader = ConfigurationManager.Instance.GetReader("*");

            Assert.AreEqual(new Uri("http://portal.example/home"), reader.ReadUri("mak://portal/home"));
            Assert.IsFalse(reader.TryReadUri("mak://unknown/home", out Uri unknown));
            Assert.IsTrue(FeatureControl.HasFeature("*", "Help"));
            Assert.IsTrue(new FeatureControlImpl().MissingFeature("*", "Unknown"));
        }

        [TestMethod]
        public void ApiVersion4ReadsThroughTheBulkCache()
        {
            ConfigurationManager.MetaServiceUri = WriteMeta("meta4.xml", Meta.Replace("<Common>",
                "<Common><Services><MetaService><ApiVersion>4</ApiVersion></MetaService></Services>"));

            IConfigurationReader2 domainReader = ConfigurationManager.Instance.GetDomainReader("customer");

            Assert.AreEqual(4, ConfigurationManager.ApiVersion);
            Assert.AreEqual("Welfare", domainReader.ReadString("Common.Test.Name"));
            CollectionAssert.AreEqual(new[] { "alpha", "beta" }, domainReader["Common.Test.Servers"].Items.Select(i => i.GetString()).ToArray());
            Assert.IsFalse(domainReader.ContainsKey("Common.Test.Missing"));
        }

        [TestMethod]
        public void SafeKeyMakesOneKeySegment()
        {
            Assert.AreEqual("srv-01_example_com", ConfigurationItem.SafeKey("srv-01.example.com"));
        }

        [TestMethod]
        public void DomainReaderNeedsApiVersion4()
        {
            // without Common.Services.MetaService.ApiVersion the meta service counts as V3
            Assert.ThrowsExactly<NotSupportedException>(() => ConfigurationManager.Instance.GetDomainReader("customer"));
        }
    }
}

/*
 * Tests ConfigurationManager reading meta XML files on disk and an embedded resource, along with
 * ConfigurationWriter, the serializers and the local config watcher. Each test gets a fresh
 * temporary folder, starts with meta.xml (built from the Meta constant) as a file MetaServiceUri,
 * and has no local settings. Tests that need other content write another file and point
 * MetaServiceUri at it. Cleanup clears MetaServiceLocal again before deleting the folder, because
 * ConfigurationManager's settings are static and outlive each test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;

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

        /// <summary>
        /// Per-test folder for meta files; it is removed with its contents in Cleanup.
        /// </summary>
        string _directory;

        [TestInitialize]
        public void Initialize()
        {
            _directory = Path.Combine(Path.GetTempPath(), "cfgtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_directory);
            // Without a local file, meta.xml alone supplies the values.
            ConfigurationManager.MetaServiceLocal = null;
            ConfigurationManager.MetaServiceUri = WriteMeta("meta.xml", Meta);
        }

        [TestCleanup]
        public void Cleanup()
        {
            ConfigurationManager.MetaServiceLocal = null;
            Directory.Delete(_directory, true);
        }

        /// <summary>
        /// Writes the XML into the test folder and returns its absolute path as a file URI, ready
        /// for MetaServiceUri or MetaServiceLocal.
        /// </summary>
        Uri WriteMeta(string name, string xml)
        {
            string path = Path.Combine(_directory, name);
            File.WriteAllText(path, xml);
            return new Uri(path);
        }

        [TestMethod]
        public void ReadsValuesOfAMetaFile()
        {
            // Keys are dot paths below the root element, e.g. Common.Test.Port reads the Port
            // element under Common and Test, giving 8080.
            IConfigurationReader2 reader = ConfigurationManager.Instance.GetReader(ConfigurationManager.SystemDomainId);

            Assert.AreEqual("Welfare", reader.ReadString("Common.Test.Name"));
            Assert.IsTrue(reader.ReadBool("Common.Test.Enabled"));
            Assert.AreEqual(8080, reader.ReadInt("Common.Test.Port"));
            // IsFileScheme reports that MetaServiceUri uses the file scheme.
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
            // Repeated Server elements become items named 1 and 2 in document order, and each item
            // holds its element's text.
            ConfigurationItem servers = ConfigurationManager.GetReader("*")["Common.Test.Servers"];

            CollectionAssert.AreEqual(new[] { "1", "2" }, servers.Items.Select(i => i.Name).ToArray());
            CollectionAssert.AreEqual(new[] { "alpha", "beta" }, servers.Items.Select(i => i.GetString()).ToArray());
        }

        [TestMethod]
        public void MissingKeysAreReportedByTryAndThrownByIndexer()
        {
            // TryGetString returns false with a null value, TryGetInt on a non-numeric value
            // returns false, and ContainsKey is false; of these calls, only the indexer throws,
            // with InvalidKeyException.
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
            // The local file sets only Name. After Reset, Name comes from the local file, while
            // Port still comes from the meta file.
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
            // Help is True in the meta file; a feature with no element at all counts as missing.
            Assert.IsTrue(FeatureControl.HasFeature("*", "Help"));
            Assert.IsTrue(new FeatureControlImpl().MissingFeature("*", "Unknown"));
        }

        [TestMethod]
        public void ApiVersion4ReadsThroughTheBulkCache()
        {
            // Adding Services.MetaService.ApiVersion 4 reports version 4 and lets GetDomainReader
            // work; DomainReaderNeedsApiVersion4 shows the refusal without it.
            ConfigurationManager.MetaServiceUri = WriteMeta("meta4.xml", Meta.Replace("<Common>",
                "<Common><Services><MetaService><ApiVersion>4</ApiVersion></MetaService></Services>"));

            IConfigurationReader2 domainReader = ConfigurationManager.Instance.GetDomainReader("customer");

            Assert.AreEqual(4, ConfigurationManager.ApiVersion);
            Assert.AreEqual("Welfare", domainReader.ReadString("Common.Test.Name"));
            // The numbered Servers list survives the bulk cache with the same values.
            CollectionAssert.AreEqual(new[] { "alpha", "beta" }, domainReader["Common.Test.Servers"].Items.Select(i => i.GetString()).ToArray());
            Assert.IsFalse(domainReader.ContainsKey("Common.Test.Missing"));
        }

        [TestMethod]
        public void MakAddressThatLeadsBackToItselfIsNotResolved()
        {
            ConfigurationManager.MetaServiceUri = WriteMeta("loop.xml",
                "<Meta><Public><Address><a>mak://b/</a><b>mak://a/</b></Address></Public></Meta>");

            Assert.IsFalse(ConfigurationManager.Instance.GetReader("*").TryReadUri("mak://a/home", out Uri uri));
        }

        [TestMethod]
        public void SiblingOfARepeatedElementKeepsItsKey()
        {
            // ServerPort sits inside Servers next to the repeated Server elements. It must stay
            // readable by its own name while the Server elements are still numbered 1 and 2.
            string meta = Meta.Replace("</Servers>", "<ServerPort>9</ServerPort></Servers>");
            ConfigurationManager.MetaServiceUri = WriteMeta("sibling.xml", meta);

            IConfigurationReader2 reader = ConfigurationManager.Instance.GetReader("*");

            Assert.AreEqual(9, reader.ReadInt("Common.Test.Servers.ServerPort"));
            Assert.AreEqual("alpha", reader.ReadString("Common.Test.Servers.1"));

            // The same check again through the version 4 domain reader.
            ConfigurationManager.MetaServiceUri = WriteMeta("sibling4.xml", meta.Replace("<Common>",
                "<Common><Services><MetaService><ApiVersion>4</ApiVersion></MetaService></Services>"));

            Assert.AreEqual(9, ConfigurationManager.Instance.GetDomainReader("customer").ReadInt("Common.Test.Servers.ServerPort"));
        }

        [TestMethod]
        public void NestedLoopsOverOneItemSeeEveryPair()
        {
            ConfigurationItem servers = ConfigurationManager.GetReader("*")["Common.Test.Servers"];

            // Two enumerations of the same item run at once; each keeps its own position, which
            // gives all four ordered pairs.
            var pairs = (from a in servers from b in servers select a.GetString() + b.GetString()).ToArray();

            CollectionAssert.AreEqual(new[] { "alphaalpha", "alphabeta", "betaalpha", "betabeta" }, pairs);
        }

        [TestMethod]
        public void BulkCacheOfAFileServesEveryDomainInAnyLetterCase()
        {
            // The bulk cache built from a file answers with the same values for any domain id.
            ConfigurationManager.MetaServiceUri = WriteMeta("meta4.xml", Meta.Replace("<Common>",
                "<Common><Services><MetaService><ApiVersion>4</ApiVersion></MetaService></Services>"));

            Assert.AreEqual("Welfare", ConfigurationManager.Instance.GetDomainReader("customer").ReadString("Common.Test.Name"));
            IConfigurationReader2 other = ConfigurationManager.Instance.GetDomainReader("other");

            Assert.IsTrue(other.ContainsKey("Common.Test.Port"));
            Assert.AreEqual("Welfare", other.ReadString("Common.Test.Name"));
            // Lower-case common still finds the list with both items, so key lookup ignores letter
            // case.
            Assert.AreEqual(2, other["common.Test.Servers"].Items.Count);
        }

        [TestMethod]
        public void FileWriterReplacesASettingAndAddsANestedOneOnce()
        {
            string name = "cfgtest-" + Guid.NewGuid().ToString("N") + ".xml";
            // Plain concatenation works because GetTempPath ends with a separator; the writer
            // itself is given only the file name.
            string path = Path.GetTempPath() + name;
            File.WriteAllText(path, "<Configuration><Common><Web><Installations><Welfare><Applications><Portal>" +
                "<AppSettings><conStr>old</conStr></AppSettings></Portal></Applications></Welfare></Installations></Web></Common></Configuration>");
            const string app = "Common.Web.Installations.Welfare.Applications.Portal.AppSettings.";
            try
            {
                // The first pass replaces conStr and adds Mail/Host. The second pass must replace
                // that Host rather than add another one, which leaves one Host with smtp1.
                for (int i = 0; i < 2; i++)
                {
                    var writer = new ConfigurationWriter(ConfigurationManager.GetDomain("*"));
                    writer.AddValue(State.Visible, app + "conStr", "new");
                    writer.AddValue(State.Visible, app + "Mail.Host", "smtp" + i);
                    Assert.IsTrue(writer.FlushToFileWithReturn(name).RawList.All(r => r.Result == ItemResult.Succeeded));
                }

                var doc = new System.Xml.XmlDocument();
                doc.Load(path);
                // The dotted prefix without its trailing dot becomes an XPath, e.g. the
                // AppSettings key gives //Configuration/Common/Web/.../AppSettings.
                string settings = "//Configuration/" + app.TrimEnd('.').Replace('.', '/');
                Assert.AreEqual("new", doc.SelectSingleNode(settings + "/conStr").InnerText);
                Assert.AreEqual(1, doc.SelectNodes(settings + "/Mail/Host").Count);
                Assert.AreEqual("smtp1", doc.SelectSingleNode(settings + "/Mail/Host").InnerText);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [TestMethod]
        public void FileWriterSavesAHookValueAndReplacesItOnASecondSave()
        {
            string name = "cfgtest-" + Guid.NewGuid().ToString("N") + ".xml";
            string path = Path.GetTempPath() + name;
            File.WriteAllText(path, "<Configuration><Common><Web><Installations><Welfare><Applications><Portal>" +
                "<Packages><Hooks /></Packages></Portal></Applications></Welfare></Installations></Web></Common></Configuration>");
            const string hooks = "Common.Web.Installations.Welfare.Applications.Portal.Packages.Hooks";
            try
            {
                // saved twice, the second time with a changed value
                for (int i = 0; i < 2; i++)
                {
                    var writer = new ConfigurationWriter(ConfigurationManager.GetDomain("*"));
                    // The first save creates Started/Url under the empty Hooks element; the second
                    // must find and replace it, leaving one node with the URL ending in 1.
                    writer.AddValue(State.Visible, hooks + ".Started.Url", "http://portal.example/started" + i);
                    var result = writer.FlushToFileWithReturn(name).RawList.Single();
                    Assert.AreEqual(ItemResult.Succeeded, result.Result, result.ResultMessage);
                }

                var doc = new System.Xml.XmlDocument();
                doc.Load(path);
                var urls = doc.SelectNodes("//Configuration/" + hooks.Replace('.', '/') + "/Started/Url");
                Assert.AreEqual(1, urls.Count);
                Assert.AreEqual("http://portal.example/started1", urls[0].InnerText);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [TestMethod]
        public void AChangedLocalConfigThatCannotBeReadStaysInTheWatcher()
        {
            // A separate AppDomain with the same setup keeps the watcher and the static
            // ConfigurationManager state it changes out of this domain. Data passes in and out
            // through SetData and GetData.
            AppDomain domain = AppDomain.CreateDomain("LocalConfigWatcher", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("directory", _directory);
                domain.DoCallBack(ChangeLocalConfig);
                // none none means that neither the entry without a key attribute nor the locked
                // file let an exception escape OnChanged.
                Assert.AreEqual("none none", domain.GetData("escaped"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        // The watcher's Changed event is raised as the FileSystemWatcher raises it, for a local.config in the test's
        // folder: one entry without key attribute, then the same file still locked by its writer. SysLog goes to
        // file://dev/null in this application domain.
        static void ChangeLocalConfig()
        {
            string directory = (string)AppDomain.CurrentDomain.GetData("directory");
            string meta = Path.Combine(directory, "watched.xml");
            File.WriteAllText(meta, Meta.Replace("<Common>", "<Common><Services><SysLog><SysLogServiceUri>file://dev/null</SysLogServiceUri></SysLog></Services>"));
            ConfigurationManager.MetaServiceUri = new Uri(meta);

            // Reads the private static watcher field and FileSystemWatcher's non-public OnChanged
            // through reflection. The change is then delivered on this thread, where any exception
            // can be caught.
            var watcher = (FileSystemWatcher)typeof(ConfigurationManager).GetField("s_localConfigurationWatcher", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            MethodInfo onChanged = typeof(FileSystemWatcher).GetMethod("OnChanged", BindingFlags.NonPublic | BindingFlags.Instance);
            var change = new FileSystemEventArgs(WatcherChangeTypes.Changed, directory, "local.config");
            // Invoke wraps any exception from the handler in TargetInvocationException; the lambda
            // returns that inner exception's type name, or none when nothing escaped.
            Func<string> raise = () =>
            {
                try
                {
                    onChanged.Invoke(watcher, new object[] { change });
                    return "none";
                }
                catch (TargetInvocationException e)
                {
                    return e.InnerException.GetType().Name;
                }
            };

            File.WriteAllText(change.FullPath, "<appSettings><add value=\"Welfare\" /></appSettings>");
            string escaped = raise();
            // FileShare.None holds an exclusive lock while the second change is raised, so the
            // handler cannot read the file.
            using (new FileStream(change.FullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                escaped += " " + raise();
            }
            AppDomain.CurrentDomain.SetData("escaped", escaped);
        }

        /// <summary>
        /// Properties cover a string left unset, a double, a nullable DateTime and a string list
        /// marked with MetaList.
        /// </summary>
        public class Settings
        {
            public string Name { get; set; }
            public double Ratio { get; set; }
            public DateTime? Since { get; set; }
            [MetaList(typeof(string))] public List<string> Hosts { get; set; }
        }

        /// <summary>
        /// Makes the protected SerializeRaw of ConfigurationSerializer2 callable, with Root as the
        /// key prefix.
        /// </summary>
        class Serializer2 : ConfigurationSerializer2
        {
            public Serializer2() : base(null, "*") { }
            public void Write(StateList<ConfigurationValue> changeSet, object value) { SerializeRaw(changeSet, "Root", value); }
        }

        /// <summary>
        /// The same for ConfigurationSerializerBase, built for the Settings type.
        /// </summary>
        class SerializerBase : ConfigurationSerializerBase
        {
            public SerializerBase() : base(typeof(Settings), null) { }
            public void Write(StateList<ConfigurationValue> changeSet, object value) { SerializeRaw(changeSet, "Root", value); }
        }

        [TestMethod]
        public void SerializersWriteStringListsUnsetValuesAndInvariantNumbers()
        {
            var since = new DateTime(2024, 5, 6, 7, 8, 9);
            var settings = new Settings { Ratio = 1.5, Since = since, Hosts = new List<string> { "alpha", "beta" } };
            CultureInfo culture = CultureInfo.CurrentCulture;
            // fi-FI writes decimals with a comma, so getting 1.5 with a dot shows that numbers are
            // written culture-invariantly.
            CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
            try
            {
                var changeSet = new StateList<ConfigurationValue>();
                new Serializer2().Write(changeSet, settings);
                Dictionary<string, string> values = changeSet.ToDictionary(v => v.Key, v => v.Value);

                Assert.AreEqual("1.5", values["Root.Ratio"]);
                // Dates are written in the round-trip o format.
                Assert.AreEqual(since.ToString("o"), values["Root.Since"]);
                Assert.AreEqual("alpha,beta", values["Root.Hosts.1"] + "," + values["Root.Hosts.2"]);

                changeSet = new StateList<ConfigurationValue>();
                new SerializerBase().Write(changeSet, settings);
                values = changeSet.ToDictionary(v => v.Key, v => v.Value);

                // SerializerBase also writes the unset Name, as a key with a null value.
                Assert.IsNull(values["Root.Name"]);
                Assert.AreEqual("1.5", values["Root.Ratio"]);
                Assert.AreEqual("alpha,beta", values["Root.Hosts.1"] + "," + values["Root.Hosts.2"]);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [TestMethod]
        public void SafeKeyMakesOneKeySegment()
        {
            // Dots become underscores so a host name fits in one dot-separated key segment; the
            // hyphen is kept.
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

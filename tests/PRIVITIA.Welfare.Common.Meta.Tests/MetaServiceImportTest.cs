/*
 * Runs meta scripts end to end against a MetaServiceServer on a free loopback port, each with a
 * new MetaStore. Tests import through CommandProcessor, then read back through
 * ConfigurationManager readers, the ConfigurationValueRequest value API, the exporters or the
 * server's store. Start must run before any import or request, because it repoints
 * ConfigurationManager at the new server. Every test disposes its server when done.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using MetaService;

namespace PRIVITIA.Welfare.Common.Meta.Tests
{
    /// <summary>
    /// Meta scripts imported, exported and imported again through CommandProcessor against the meta-service
    /// stand-in (stubs/MetaService), with MetaServiceUri pointing at it; the values are read back through
    /// ConfigurationManager.
    /// </summary>
    [TestClass]
    public class MetaServiceImportTest
    {
        /// <summary>
        /// One pipe-separated command per line: a domain, three keys, two system values and two
        /// domain values. The last value spans two lines and is read back as "first line second
        /// line". Later tests cut this script with Split('\n'): Take(4) keeps the domain and the
        /// three keys, Take(5) adds the Name system value.
        /// </summary>
        const string Script = @"CreateDomain|CSS1|D1|Domain one
AddMetaKey|Common.Test.Name|String|Internal|Global
AddMetaKey|Common.Test.Port|Int|Internal|Global
AddMetaKey|Common.Test.Title|String|Internal|Local
AddSystemValue|*|Common.Test.Name|Welfare
AddSystemValue|*|Common.Test.Port|8080
AddDomainValue|*|Common.Test.Name|Domain one's name
AddDomainValue|en-GB|Common.Test.Title|first line
second line";

        static MetaServiceServer Start()
        {
            // Port 0 picks a free loopback port; the probe is stopped so the server can bind that
            // number.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            MetaServiceServer server = new MetaServiceServer(port, new MetaStore());
            ConfigurationManager.MetaServiceLocal = null;
            // Imports and readers created afterwards reach this server through MetaServiceUri.
            ConfigurationManager.MetaServiceUri = server.MetaServiceUri;
            return server;
        }

        static CommandProcessor.ImportResult Import(string domainId, string script)
        {
            return new CommandProcessor(new ExecutionContext()).Import(domainId, new StringReader(script), true);
        }

        [TestMethod]
        public void ImportedScriptIsReadBackValueByValue()
        {
            using (MetaServiceServer server = Start())
            {
                CommandProcessor.ImportResult result = Import("D1", Script);

                // The message lists every import detail, so a failing run shows which script line
                // went wrong.
                Assert.AreEqual(0, result.MetaFailure + result.ValueFailure + result.OperationFailures, string.Join(Environment.NewLine, result.Details));
                // The three AddMetaKey lines count as meta successes; the four value lines, two
                // system and two domain, count as value successes.
                Assert.AreEqual(3, result.MetaSuccess);
                Assert.AreEqual(4, result.ValueSuccess);
                // For D1 in en-GB, Name comes from D1's own value, Port 8080 from the system value
                // since D1 sets none, and Title from the en-GB value.
                ConfigurationReader reader = ConfigurationManager.GetReader("D1", new CultureInfo("en-GB"));
                Assert.AreEqual("Domain one's name", reader.ReadString("Common.Test.Name"));
                Assert.AreEqual(8080, reader.ReadInt("Common.Test.Port"));
                Assert.AreEqual("first line second line", reader.ReadString("Common.Test.Title"));
                Assert.AreEqual("Welfare", ConfigurationManager.GetReader("*").ReadString("Common.Test.Name"));
                // The first CreateDomain field becomes the domain's TssDomainId and the second its
                // Id.
                Assert.AreEqual("CSS1", server.Store.ListDomains().Single(d => d.Id == "D1").TssDomainId);
            }
        }

        // the system domain's default culture, which a new ConfigurationValueRequest reads
        const string DefaultCulture = "AddMetaKey|Common.Culture.DefaultCulture|String|Internal|Global\r\nAddSystemValue|*|Common.Culture.DefaultCulture|sv-SE\r\n";

        // the request as the Control Center's MetaService page builds it (api url, meta script, culture item "All")
        static ConfigurationValueRequest PageRequest(string domain)
        {
            return new ConfigurationValueRequest
            {
                Domain = domain, BaseKey = string.Empty, Format = ConfigurationValueFormat.MetaScript, CallFormat = RestCallFormat.Https,
                UICulture = new CultureInfo("en-GB"), ValueFilter = ValueFilter.Visible
            };
        }

        /// <summary>
        /// Sets method and content on the request object before each call, so one request can be
        /// posted to and then read. The response is disposed once its text is read.
        /// </summary>
        static string Call(ConfigurationValueRequest request, RequestMethod method, string content = null)
        {
            request.Method = method;
            request.RequestContent = content;
            using (ConfigurationValueResponse response = request.GetResponse())
                return response.ReadToEnd();
        }

        [TestMethod]
        public void ValuesInjectedThroughTheValueApiAreProjectedAndExportedAgain()
        {
            using (Start())
            {
                // Besides the default culture, this creates D2 and the script's first four lines:
                // domain D1 and its three keys, with no values yet.
                Import("D1", DefaultCulture + "CreateDomain|CSS2|D2|Domain two\r\n" + string.Join("\r\n", Script.Split('\n').Take(4)));
                ConfigurationValueRequest request = PageRequest("D1");
                // Posted lines use the value API's format, with a Visible field after the verb, to
                // set D1's Port and its en-GB Title.
                Call(request, RequestMethod.Post, "AddDomainValue|Visible|*|Common.Test.Port|9090\r\nAddDomainValue|Visible|en-GB|Common.Test.Title|första rad");
                string projection = Call(request, RequestMethod.Get);

                // The projection lists only the keys D1 has values for, each with "System,
                // Domain". The culture-neutral Port, posted as "*", comes back as "*-*".
                Assert.AreEqual(string.Join(Environment.NewLine, "AddMetaKey|Common.Test.Port|Int|Internal|Global|System, Domain",
                    "AddMetaKey|Common.Test.Title|String|Internal|Local|System, Domain", "AddDomainValue|Visible|*-*|Common.Test.Port|9090",
                    "AddDomainValue|Visible|en-GB|Common.Test.Title|första rad"), projection);
                // Posting D1's projection unchanged into D2 and reading D2 back gives the same
                // text, so the format round-trips between domains.
                StringAssert.Contains(Call(PageRequest("D2"), RequestMethod.Post, projection), "Succeeded | Common.Test.Title");
                Assert.AreEqual(projection, Call(PageRequest("D2"), RequestMethod.Get));

                // MetaServiceExport: the domain's values of one culture as text (its GetRequest("sv-SE"))
                Call(PageRequest("D2"), RequestMethod.Post, "AddDomainValue|Visible|sv-SE|Common.Test.Title|andra rad");
                // A separate Text request filtered by culture, with Schema off, returns only the
                // sv-SE value and no key lines.
                ConfigurationValueRequest export = new ConfigurationValueRequest
                {
                    Format = ConfigurationValueFormat.Text, CallFormat = RestCallFormat.Rest, UICulture = new CultureInfo("sv-SE"),
                    ValueFilter = ValueFilter.Culture, Schema = false, BaseKey = string.Empty, Method = RequestMethod.Get, RequestContent = null
                };
                export.Domain = "D2";
                Assert.AreEqual("AddDomainValue|Visible|sv-SE|Common.Test.Title|andra rad", Call(export, RequestMethod.Get));
            }
        }

        [TestMethod]
        public void ValueApiRefusesAnUnknownDomain()
        {
            using (Start())
            {
                // Only the system domain's default culture is imported, so D9 never exists.
                Import("*", DefaultCulture);
                // The value API answers an unknown domain with HTTP 400, which arrives as a
                // WebException carrying the response.
                WebException refused = Assert.ThrowsExactly<WebException>(() => Call(PageRequest("D9"), RequestMethod.Get));

                Assert.AreEqual(HttpStatusCode.BadRequest, ((HttpWebResponse)refused.Response).StatusCode);
            }
        }

        [TestMethod]
        public void ExportedValuesAndKeysImportAgainToTheSameKeys()
        {
            // Temp files for the exported keys and values; the finally block deletes them even
            // when an assertion fails.
            string keys = Path.GetTempFileName(), values = Path.GetTempFileName();
            try
            {
                CommandProcessor processor = new CommandProcessor(new ExecutionContext());
                string[] exportedKeys;
                using (Start())
                {
                    // Turns every domain value into a system value, so everything lands in domain
                    // "*". The Name line becomes a "*-*" system value, and that later "System
                    // name" is what the reimport reads back.
                    Import("*", Script.Replace("AddDomainValue|*|Common.Test.Name|Domain one's name", "AddSystemValue|*-*|Common.Test.Name|System name").Replace("AddDomainValue", "AddSystemValue"));
                    Assert.AreEqual(MetaServiceResultCode.Success, processor.ExportKeys("Common.Test", ConfigurationValueType.Undefined, keys).Code);
                    Assert.AreEqual(MetaServiceResultCode.Success, processor.ExportValues("*", values).Code);
                    // Keys are captured before the first server is disposed and serve as the
                    // expected list for the second server.
                    exportedKeys = KeysOf(processor);
                }

                // A second server with a new MetaStore receives only what the two exported files
                // contain.
                using (Start())
                {
                    CommandProcessor.ImportResult importedKeys = Import("*", File.ReadAllText(keys));
                    CommandProcessor.ImportResult importedValues = Import("*", File.ReadAllText(values));

                    // Counts only key failures from the keys file and value failures from the
                    // values file.
                    Assert.AreEqual(0, importedKeys.MetaFailure + importedValues.ValueFailure, string.Join(Environment.NewLine, importedValues.Details));
                    CollectionAssert.AreEqual(exportedKeys, KeysOf(processor));
                    Assert.AreEqual("System name", ConfigurationManager.GetReader("*").ReadString("Common.Test.Name"));
                    Assert.AreEqual(8080, ConfigurationManager.GetReader("*").ReadInt("Common.Test.Port"));
                    Assert.AreEqual("first line second line", ConfigurationManager.GetReader("*", new CultureInfo("en-GB")).ReadString("Common.Test.Title"));
                }
            }
            finally
            {
                File.Delete(keys);
                File.Delete(values);
            }
        }

        /// <summary>
        /// Flattens each key to "Key|Type|Binding|HasCulture|ValueRealm", so CollectionAssert
        /// compares the two exports element by element, order included.
        /// </summary>
        static string[] KeysOf(CommandProcessor processor)
        {
            return new MetaManager(processor.ExecutionContext).LoadMetaKeyExportSet("Common.Test", ConfigurationValueType.Undefined).MetaKeys
                .Select(k => k.Key + "|" + k.Type + "|" + k.Binding + "|" + k.HasCulture + "|" + k.ValueRealm).ToArray();
        }

        [TestMethod]
        public void DomainValuesAreReportedWithTheirOwnVerbsBesideSystemValues()
        {
            using (Start())
            {
                // a system value first, then the removal of a domain value that is not there (RuleViolation, taken as done)
                CommandProcessor.ImportResult result = Import("D1", string.Join("\r\n", Script.Split('\n').Take(5)) + "\r\nRemoveDomainValue|*|Common.Test.Port");

                Assert.AreEqual(0, result.DomainValueFailure, string.Join(Environment.NewLine, result.Details));
                // Only the removal counts as a domain-value success; the system value is counted
                // apart from it.
                Assert.AreEqual(1, result.DomainValueSuccess);
                Assert.IsTrue(result.Details.Any(d => d.Contains("| RemoveValue |") && d.Contains("Key: Common.Test.Port")), string.Join(Environment.NewLine, result.Details));
            }
        }

        [TestMethod]
        public void ImportIntoAnUnknownDomainEndsInUnknownDomain()
        {
            using (MetaServiceServer server = Start())
            {
                // Both a key and an AddValue line target D9, a domain this import never creates.
                CommandProcessor.ImportResult result = Import("D9", "AddMetaKey|Common.Test.Name|String|Internal|Global\r\nAddValue|*|Common.Test.Name|x");

                // The unknown domain shows up as a detail line, and no domain value is carried
                // out.
                CollectionAssert.Contains(result.Details, "Failed | Unknown domain D9");
                Assert.AreEqual(0, result.DomainValueSuccess + result.DomainValueFailure);
                // Nothing falls through to the system domain's values either.
                Assert.AreEqual(0, server.Store.Values("*").Count);
            }
        }
    }
}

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
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            MetaServiceServer server = new MetaServiceServer(port, new MetaStore());
            ConfigurationManager.MetaServiceLocal = null;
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

                Assert.AreEqual(0, result.MetaFailure + result.ValueFailure + result.OperationFailures, string.Join(Environment.NewLine, result.Details));
                Assert.AreEqual(3, result.MetaSuccess);
                Assert.AreEqual(4, result.ValueSuccess);
                ConfigurationReader reader = ConfigurationManager.GetReader("D1", new CultureInfo("en-GB"));
                Assert.AreEqual("Domain one's name", reader.ReadString("Common.Test.Name"));
                Assert.AreEqual(8080, reader.ReadInt("Common.Test.Port"));
                Assert.AreEqual("first line second line", reader.ReadString("Common.Test.Title"));
                Assert.AreEqual("Welfare", ConfigurationManager.GetReader("*").ReadString("Common.Test.Name"));
                Assert.AreEqual("CSS1", server.Store.ListDomains().Single(d => d.Id == "D1").TssDomainId);
            }
        }

        [TestMethod]
        public void ExportedValuesAndKeysImportAgainToTheSameKeys()
        {
            string keys = Path.GetTempFileName(), values = Path.GetTempFileName();
            try
            {
                CommandProcessor processor = new CommandProcessor(new ExecutionContext());
                string[] exportedKeys;
                using (Start())
                {
                    Import("*", Script.Replace("AddDomainValue|*|Common.Test.Name|Domain one's name", "AddSystemValue|*-*|Common.Test.Name|System name").Replace("AddDomainValue", "AddSystemValue"));
                    Assert.AreEqual(MetaServiceResultCode.Success, processor.ExportKeys("Common.Test", ConfigurationValueType.Undefined, keys).Code);
                    Assert.AreEqual(MetaServiceResultCode.Success, processor.ExportValues("*", values).Code);
                    exportedKeys = KeysOf(processor);
                }

                using (Start())
                {
                    CommandProcessor.ImportResult importedKeys = Import("*", File.ReadAllText(keys));
                    CommandProcessor.ImportResult importedValues = Import("*", File.ReadAllText(values));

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

        static string[] KeysOf(CommandProcessor processor)
        {
            return new MetaManager(processor.ExecutionContext).LoadMetaKeyExportSet("Common.Test", ConfigurationValueType.Undefined).MetaKeys
                .Select(k => k.Key + "|" + k.Type + "|" + k.Binding + "|" + k.HasCulture + "|" + k.ValueRealm).ToArray();
        }

        [TestMethod]
        public void ImportIntoAnUnknownDomainEndsInUnknownDomain()
        {
            using (MetaServiceServer server = Start())
            {
                CommandProcessor.ImportResult result = Import("D9", "AddMetaKey|Common.Test.Name|String|Internal|Global\r\nAddValue|*|Common.Test.Name|x");

                CollectionAssert.Contains(result.Details, "Failed | Unknown domain D9");
                Assert.AreEqual(0, result.DomainValueSuccess + result.DomainValueFailure);
                Assert.AreEqual(0, server.Store.Values("*").Count);
            }
        }
    }
}

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;
using MetaService;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;

namespace PRIVITIA.Welfare.Common.Tests
{
    /// <summary>
    /// ConfigurationWriter saves values through the meta service (the stand-in stubs/MetaService, seeded from a
    /// meta xml with API version 4, so reads go through the bulk cache, and SysLog to file://dev/null), and the next read sees them.
    /// </summary>
    [TestClass]
    public class ConfigurationWriterTest
    {
        const string Meta = @"<Meta><Common>
  <Services><MetaService><ApiVersion ValueType=""Int"">4</ApiVersion></MetaService><SysLog><SysLogServiceUri>file://dev/null</SysLogServiceUri></SysLog></Services>
  <Test><Name>Welfare</Name><Port ValueType=""Int"">8080</Port></Test>
</Common></Meta>";

        [TestMethod]
        public void FlushSavesAChangedValueThatTheNextReadSees()
        {
            string seed = Path.GetTempFileName();
            File.WriteAllText(seed, Meta);
            MetaStore store = new MetaStore();
            store.LoadMetaXml(seed);
            File.Delete(seed);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            using (MetaServiceServer server = new MetaServiceServer(port, store))
            {
                ConfigurationManager.MetaServiceLocal = null;
                ConfigurationManager.MetaServiceUri = server.MetaServiceUri;
                Assert.AreEqual("Welfare", ConfigurationManager.Instance.GetReader("*").ReadString("Common.Test.Name"));

                IConfigurationWriter writer = ConfigurationManager.Instance.GetWriter("*");
                writer.AddValue(State.Visible, "Common.Test.Name", "Changed");
                writer.AddValue(State.Visible, "Common.Test.Port", "8081");
                writer.Flush();

                Assert.AreEqual(4, ConfigurationManager.ApiVersion);
                IConfigurationReader2 reader = ConfigurationManager.Instance.GetReader("*");
                Assert.AreEqual("Changed", reader.ReadString("Common.Test.Name"));
                Assert.AreEqual(8081, reader.ReadInt("Common.Test.Port"));

                // a value the service refuses (no Int) fails the flush, and nothing is changed
                writer.AddValue(State.Visible, "Common.Test.Port", "eighty");
                Assert.ThrowsExactly<CommonException>(() => writer.Flush());
                Assert.AreEqual(8081, ConfigurationManager.Instance.GetReader("*").ReadInt("Common.Test.Port"));
            }
        }
    }
}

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
    /// meta xml with API version 4, so reads go through the bulk cache, and SysLog to file://dev/null), and the
    /// next read sees them. It runs in a new application domain, so that its configuration and SysLog
    /// settings stay out of the other tests.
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
            AppDomain domain = AppDomain.CreateDomain("ConfigurationWriterTest", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(WriteAndRead);
                Assert.AreEqual("Welfare", domain.GetData("before"));
                Assert.AreEqual("Changed 8081 (API 4)", domain.GetData("after"));
                // a value the service refuses (no Int) fails the flush, and nothing is changed
                Assert.AreEqual("CommonException 8081", domain.GetData("refused"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void WriteAndRead()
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
                ConfigurationManager.MetaServiceUri = server.MetaServiceUri;
                AppDomain.CurrentDomain.SetData("before", ConfigurationManager.Instance.GetReader("*").ReadString("Common.Test.Name"));

                IConfigurationWriter writer = ConfigurationManager.Instance.GetWriter("*");
                writer.AddValue(State.Visible, "Common.Test.Name", "Changed");
                writer.AddValue(State.Visible, "Common.Test.Port", "8081");
                writer.Flush();

                IConfigurationReader2 reader = ConfigurationManager.Instance.GetReader("*");
                AppDomain.CurrentDomain.SetData("after", reader.ReadString("Common.Test.Name") + " " + reader.ReadInt("Common.Test.Port") + " (API " + ConfigurationManager.ApiVersion + ")");

                writer.AddValue(State.Visible, "Common.Test.Port", "eighty");
                string failure = "none";
                try
                {
                    writer.Flush();
                }
                catch (Exception e)
                {
                    failure = e.GetType().Name;
                }
                AppDomain.CurrentDomain.SetData("refused", failure + " " + ConfigurationManager.Instance.GetReader("*").ReadInt("Common.Test.Port"));
            }
        }
    }
}

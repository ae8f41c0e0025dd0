using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MetaService;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Meta;
using WE.Deploy.DAL;
using WE.Deploy.Entities;

namespace WE.Deploy.Tests
{
    /// <summary>
    /// MetaEndpointRepository, as DeployAction builds it (with a command processor that declares its meta keys),
    /// saves an endpoint through the meta service (the stand-in stubs/MetaService) and reads it back. It runs in
    /// a new application domain: the other tests here need a ConfigurationManager with no meta service set.
    /// </summary>
    [TestClass]
    public class MetaEndpointRepositoryTest
    {
        [TestMethod]
        public void SavesAnEndpointAndReadsItBack()
        {
            AppDomain domain = AppDomain.CreateDomain("MetaEndpointRepositoryTest", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(SaveAndRead);
                Assert.AreEqual("WE_Portal|Web|WE.Portal|srv-01_example_com|http://srv-01.example.com/WE.Portal/OperationalWS.svc|True", domain.GetData("endpoint"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void SaveAndRead()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var server = new MetaServiceServer(port, new MetaStore()))
            {
                ConfigurationManager.MetaServiceUri = server.MetaServiceUri;
                var repository = new MetaEndpointRepository(ConfigurationManager.Instance, new CommandProcessor(new ExecutionContext()), "srv-01.example.com");

                repository.Save(new IisAppConfig
                {
                    ZipName = "WE.Portal",
                    OperationalWs = new OperationalWsConfig { Path = "http://srv-01.example.com/WE.Portal/OperationalWS.svc", Authenticate = true }
                }, "Web");

                var endpoint = repository.ReadEndpoint("WE.Portal");
                var host = endpoint.Hosts.Single();
                AppDomain.CurrentDomain.SetData("endpoint", string.Join("|", endpoint.Name, endpoint.Type, string.Join(",", endpoint.Packages),
                    host.HostName, host.EndpointAddress, host.Authenticate));
            }
        }
    }
}

/*
 * Pages through audit entries with the gateway that GatewayFactory builds, against an in-process
 * log server on a free loopback port. A temporary meta file points the log_service and clyde
 * public addresses at that server, and ConfigurationManager is pointed at the file. Two audit
 * entries are stored, and each one-item page must report the total of two, which is how a caller
 * knows that another page exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using LogService;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Tests
{
    /// <summary>
    /// The audit log page's paging (its view model needs WPF): the gateway GatewayFactory builds for it, against the
    /// log-service stand-in (stubs/LogService) that Public.Address.log_service and Public.Address.clyde point at.
    /// </summary>
    [TestClass]
    public class AuditLogRestClientGatewayTest
    {
        [TestMethod]
        public void EachPageCarriesTheServicesTotal_SoTheNextPageCanBeAskedFor()
        {
            // Binding to port 0 picks a free port; the listener is stopped at once so that
            // LogServer can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string meta = Path.GetTempFileName();
            try
            {
                using (var server = new LogServer(port))
                {
                    File.WriteAllText(meta, "<Meta><Public><Address><log_service>" + server.Url + "</log_service><clyde>" + server.Url + "V1/IdentityProvider.svc</clyde></Address></Public></Meta>");
                    // These are static settings, so they are set here before GatewayFactory reads
                    // any configuration.
                    ConfigurationManager.MetaServiceLocal = null;
                    ConfigurationManager.MetaServiceUri = new Uri(meta);
                    // With i - 2 for i = 0 and 1, InstallPackage is created two minutes ago and
                    // RemovePackage one minute ago. The assertion expects RemovePackage on the
                    // first page, so the newer entry comes first.
                    server.Store.AddAudit(new[] { "InstallPackage", "RemovePackage" }.Select((method, i) => new AuditLog
                    {
                        Created = DateTime.Now.AddMinutes(i - 2), Application = "ControlCenter", Category = "Deploy", Method = method,
                        Status = AuditStatus.Success, MetaDomainId = "*", UserId = "admin", Context = new AuditContext[0]
                    }).ToArray());
                    // The gateway is built from this context: the system domain, an "admin"
                    // principal, the invariant culture and sv-SE as the two cultures, and an
                    // identity key entry.
                    var context = new ExecutionContext(ConfigurationManager.SystemDomain, new GenericPrincipal(new GenericIdentity("admin"), new string[0]),
                        CultureInfo.InvariantCulture, CultureInfo.GetCultureInfo("sv-SE"), "", new Dictionary<string, string> { { "Common.Welfare.IdentityKey", "admin-key" } });
                    var gateway = new GatewayFactory().GetAuditlogGateway(context);
                    var filter = new AuditFilter { Category = "Deploy", MetaDomainId = "*" };

                    // Both pages use the same filter and ask for one item each, the first with 0
                    // and the second with 1.
                    var first = gateway.Browse(filter, 0, 1, false, "*").Single().LogList;
                    var second = gateway.Browse(filter, 1, 1, false, "*").Single().LogList;

                    // Joining both pages into one string makes a failure show every value at once.
                    Assert.AreEqual("2 RemovePackage | 2 InstallPackage", first.TotalCount + " " + first.Logs.Single().Method + " | " + second.TotalCount + " " + second.Logs.Single().Method);
                }
            }
            finally
            {
                File.Delete(meta);
            }
        }
    }
}

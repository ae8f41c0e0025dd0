/*
 * Tests API logging end to end. A meta configuration file points the log service address at a
 * local LogServer, one call is logged, found with the browser client and deleted with the
 * administration client. The steps depend on each other: the meta file must be in place before
 * ApiLogger.Write reads the address, and the delete counts refer to the single entry written.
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
using PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST;
using PRIVITIA.Welfare.Common.Log;
using PRIVITIA.Welfare.Common.Net;
using WE.Api.Common.Utilities;

namespace WE.Api.Common.Tests
{
    /// <summary>
    /// 029's ApiLogger writes through 001's ApiLog to the log service of Public.Address.log_service (here the LogService
    /// stand-in); ApiLogBrowserRestClient lists the entry and the API log's administration client deletes it.
    /// </summary>
    [TestClass]
    public class ApiLoggerTest
    {
        [TestMethod]
        public void LoggedCallIsListedAndDeleted()
        {
            // A free loopback port is found by opening and closing a TcpListener on port 0, then
            // handed to LogServer.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            using (var server = new LogServer(port))
            {
                var meta = Path.Combine(Path.GetTempPath(), "apiloggertest-" + Guid.NewGuid().ToString("N") + ".xml");
                // Both addresses point at the same local server; Public.Address.log_service is the
                // key the browser below reads back.
                File.WriteAllText(meta, "<Meta><Public><Address><log_service>" + server.Url + "</log_service><clyde>" + server.Url +
                    "V1/IdentityProvider.svc</clyde></Address></Public></Meta>");
                // Clearing MetaServiceLocal and setting MetaServiceUri makes ConfigurationManager
                // read its settings from the temporary file.
                ConfigurationManager.MetaServiceLocal = null;
                ConfigurationManager.MetaServiceUri = new Uri(meta);

                var entry = new ApiLogEntry { DomainId = "nodomain", Source = ApiLogEntrySource.Provider, Consumer = "Titan", Provider = "WE", Api = "Orders", Method = "Get" };
                // Write runs the function, returns its value and logs the entry as Ok;
                // okPropertiesProvider turns the result 17 into the Result=17 property the listed
                // entry must carry.
                var result = ApiLogger.Write(() => 17, entry, okPropertiesProvider: r => new[] { ApiLogger.CreateProperty("Result", r) });

                // The browser and administration clients make their calls with this context.
                var context = new ExecutionContext(ConfigurationManager.SystemDomain, new GenericPrincipal(new GenericIdentity("admin"), new string[0]),
                    CultureInfo.InvariantCulture, CultureInfo.InvariantCulture, "", new Dictionary<string, string> { { "Common.Welfare.IdentityKey", "admin-key" } });
                var browser = new ApiLogBrowserRestClient(ConfigurationManager.GetReader(ConfigurationManager.SystemDomain).ReadUri("Public.Address.log_service"),
                    "PRIVITIA.Welfare.LifecareInstaller.LogBrowser.TSSIDP", context);
                var filter = new ApiLogFilter { Api = "Orders", Status = ApiLogEntryStatus.Ok };
                var found = browser.BrowseApiLogEntries(filter, true, 0, 10);

                Assert.AreEqual(17, result);
                Assert.AreEqual(1, found.TotalCount);
                var logged = found.LogEntries.Single();
                Assert.AreEqual("nodomain Provider Titan WE Get Result=17", logged.DomainId + " " + logged.Source + " " + logged.Consumer + " " +
                    logged.Provider + " " + logged.Method + " " + string.Join(",", logged.Properties.Select(p => p.Key + "=" + p.Value)));
                // Exactly one Ok entry for Orders is expected, and the same API filtered on Error
                // finds none.
                Assert.AreEqual(0, browser.BrowseApiLogCount(new ApiLogFilter { Api = "Orders", Status = ApiLogEntryStatus.Error }));

                using (IWcfClient<IApiLogAdministration> administration = new RestApiLogServiceClient(context))
                {
                    // A cutoff one second before the entry's start deletes nothing, while one a
                    // second after now deletes the single entry. So Delete removes entries older
                    // than the given time, and the final count confirms the entry is gone.
                    Assert.AreEqual(0, administration.Channel.Delete(logged.StartTime.AddSeconds(-1)));
                    Assert.AreEqual(1, administration.Channel.Delete(DateTime.UtcNow.AddSeconds(1)));
                }
                Assert.AreEqual(0, browser.BrowseApiLogCount(filter));
            }
        }
    }
}

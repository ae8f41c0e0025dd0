/*
 * ClassInitialize starts a LogServer on a free loopback port and writes a meta file that points
 * the SysLog target, log_service and clyde at that server. Run creates an AppDomain named after an
 * application, passes it the meta path through domain data, and runs a static callback inside it.
 * Each callback first calls UseMeta, then writes or browses logs, and returns its results as
 * strings through SetData for the test to read with GetData. Tests unload their domains in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.Threading;
using LogService;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST;
using AuditLog = PRIVITIA.Welfare.Common.Log.AuditLog;
using AuditStatus = PRIVITIA.Welfare.Common.Log.AuditStatus;

namespace PRIVITIA.Welfare.Common.Tests
{
    /// <summary>
    /// 001's log writers and browsers against the LogService stand-in, pointed at it by the meta keys an installation
    /// sets: Common.Services.SysLog.SysLogServiceUri, Public.Address.log_service and Public.Address.clyde (the identity
    /// provider whose artifacts the browsers send). SysLog's dispatcher starts once per AppDomain and 001's
    /// configuration is static, so each application runs in an AppDomain of its own.
    /// </summary>
    [TestClass]
    public class LogServiceTest
    {
        static LogServer s_server;
        static string s_meta;

        [ClassInitialize]
        public static void ClassInitialize(TestContext context)
        {
            // Port 0 lets the OS choose a free port. The listener is stopped at once so that
            // LogServer can bind the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            s_server = new LogServer(port);

            var directory = Path.Combine(Path.GetTempPath(), "logservicetest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            s_meta = Path.Combine(directory, "meta.xml");
            // All three addresses lead to the same LogServer; clyde goes to its
            // V1/IdentityProvider.svc path.
            File.WriteAllText(s_meta, "<Meta><Common><Services><SysLog><SysLogServiceUri>" + s_server.Url + "</SysLogServiceUri></SysLog></Services></Common>" +
                "<Public><Address><log_service>" + s_server.Url + "</log_service><clyde>" + s_server.Url + "V1/IdentityProvider.svc</clyde></Address></Public></Meta>");
        }

        [ClassCleanup]
        public static void ClassCleanup()
        {
            s_server?.Dispose();
        }

        static AppDomain Run(string application, CrossAppDomainDelegate callback)
        {
            // The child domain gets the current domain's setup information. Domain data is the
            // only channel in either direction, because the callback is a static method that takes
            // no arguments.
            var domain = AppDomain.CreateDomain(application, null, AppDomain.CurrentDomain.SetupInformation);
            domain.SetData("meta", s_meta);
            domain.DoCallBack(callback);
            // The domain is returned still loaded so the caller can read its data, which leaves
            // unloading to the caller.
            return domain;
        }

        static void UseMeta()
        {
            // This runs inside the child domain, whose static configuration is its own, so each
            // domain points ConfigurationManager at the meta file itself.
            ConfigurationManager.MetaServiceLocal = null;
            ConfigurationManager.MetaServiceUri = new Uri((string)AppDomain.CurrentDomain.GetData("meta"));
        }

        // as 017's GatewayFactory builds the browsers: the log service address and the log browser's authorization context
        static Uri LogServiceUri()
        {
            return ConfigurationManager.GetReader(ConfigurationManager.SystemDomain).ReadUri("Public.Address.log_service");
        }

        static ExecutionContext AdminContext()
        {
            // The Common.Welfare.IdentityKey property is what the browser clients need. A browser
            // built without a context fails with "missing identity key", as a test below shows.
            return new ExecutionContext(ConfigurationManager.SystemDomain, new GenericPrincipal(new GenericIdentity("admin"), new string[0]),
                CultureInfo.InvariantCulture, CultureInfo.GetCultureInfo("sv-SE"), "", new Dictionary<string, string> { { "Common.Welfare.IdentityKey", "admin-key" } });
        }

        const string AuthorizationContext = "PRIVITIA.Welfare.LifecareInstaller.LogBrowser.TSSIDP";

        static void WriteSysLog()
        {
            UseMeta();
            SysLogBase.SetLogLevel(SysLogAgent.LogLevel.Warning);
            // The test expects the item sources to be the domain names "OrderService" and
            // "QueueService".
            var log = new SysLog(ConfigurationManager.ApplicationKey, "logtest");
            log.AddInformation("Order", "17");
            var application = AppDomain.CurrentDomain.FriendlyName;
            // With the level at Warning, both reports pass. Only OrderService reports an error, so
            // the Error filter has one item to keep and one to drop.
            if (application == "OrderService")
                log.ReportError("order 17 failed", "stack of order 17");
            else
                log.ReportWarning("queue is long", "42 waiting");
        }

        static void BrowseSysLog()
        {
            UseMeta();
            var client = new SysLogBrowserRestClient(LogServiceUri(), AuthorizationContext, AdminContext());
            var filter = new SysLogFilter { Domain = "logtest", LogLevel = SysLogLevel.Error };
            // Polls up to 100 times at 100 ms, about ten seconds, until the criteria list two
            // sources, meaning items from both writers have arrived.
            for (int i = 0; i < 100 && client.GetSearchCriterias("logtest").Sources.Length < 2; i++)
                Thread.Sleep(100);
            var items = client.BrowseLogItems(filter);
            // Details are fetched only when exactly one item is found; otherwise "details" stays
            // null and its assertion fails.
            var details = items.Length == 1 ? client.GetItemDetails(items[0].ItemId) : null;
            var criterias = client.GetSearchCriterias("logtest");
            // Each item is rendered as source, level, message and its Order context value. Single
            // throws if an item has no Order entry or more than one.
            AppDomain.CurrentDomain.SetData("found", string.Join("|", items.Select(i => i.Source + " " + i.LogLevel + " " + i.Message + " " + i.Context.Single(c => c.Key == "Order").Value)));
            AppDomain.CurrentDomain.SetData("details", details == null ? null : details.Message + "/" + details.Content);
            AppDomain.CurrentDomain.SetData("criterias", string.Join(",", criterias.Sources) + " " + string.Join(",", criterias.LogLevels));
        }

        [TestMethod]
        public void SysLogEntriesOfTwoApplicationsAreBrowsedWithAFilter()
        {
            var domains = new List<AppDomain>();
            try
            {
                domains.Add(Run("OrderService", WriteSysLog));
                domains.Add(Run("QueueService", WriteSysLog));
                var browser = Run("LogBrowser", BrowseSysLog);
                domains.Add(browser);

                // The criteria list both sources and both levels, even though the browse filter
                // keeps only errors.
                Assert.AreEqual("OrderService,QueueService Error,Warning", browser.GetData("criterias"));
                Assert.AreEqual("OrderService Error order 17 failed 17", browser.GetData("found"));
                Assert.AreEqual("order 17 failed/stack of order 17", browser.GetData("details"));
            }
            finally
            {
                // Unloads every domain added so far, so a failure in a later Run still unloads the
                // earlier domains.
                domains.ForEach(AppDomain.Unload);
            }
        }

        [TestMethod]
        public void BrowserWithoutAnExecutionContextSaysItHasNoIdentity()
        {
            // built with the log service's address only, as the constructor's defaults allow
            var client = new SysLogBrowserRestClient(new Uri(s_server.Url));

            var error = Assert.ThrowsExactly<ApplicationException>(() => client.GetDomains());
            StringAssert.Contains(error.Message, "missing identity key");
        }

        static void WriteAndBrowseAudit()
        {
            UseMeta();
            var context = AdminContext();
            context.Properties["UserHostAddress"] = "10.1.2.3";
            var audit = new AuditLog(context);
            audit.AddInformation("Package", "Titan 5.2");
            audit.Log(AuditStatus.Success, "Deploy", "InstallPackage");

            var client = new AuditLogBrowserRestClient(LogServiceUri(), AuthorizationContext, AdminContext());
            // Narrows the audit log to category Deploy in the system domain. The later IAM count
            // sets no domain and is expected to be 0.
            var filter = new PRIVITIA.Welfare.Common.Contracts.LogService.V1.AuditFilter { Category = "Deploy", MetaDomainId = ConfigurationManager.SystemDomain.DomainId };
            var count = client.BrowseAuditLogCount(filter);
            var list = client.BrowseAuditLogItems(filter, 0, 10);
            var none = client.BrowseAuditLogCount(new PRIVITIA.Welfare.Common.Contracts.LogService.V1.AuditFilter { Category = "IAM" });
            // Context.Single() requires exactly one context entry on each log, here the Package
            // value.
            AppDomain.CurrentDomain.SetData("result", count + " " + none + " " + list.TotalCount + " " +
                string.Join("|", list.Logs.Select(l => l.Application + " " + l.Method + " " + l.Status + " " + l.UserId + " " + l.Context.Single().Value)));
        }

        [TestMethod]
        public void AuditEntryIsCountedAndListed()
        {
            var domain = Run("ControlCenter", WriteAndBrowseAudit);
            try
            {
                // Traced, the result is count 1, IAM count 0 and TotalCount 1, followed by the
                // entry: ControlCenter (the domain name), InstallPackage, Success, admin and
                // "Titan 5.2".
                Assert.AreEqual("1 0 1 ControlCenter InstallPackage Success admin Titan 5.2", domain.GetData("result"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}

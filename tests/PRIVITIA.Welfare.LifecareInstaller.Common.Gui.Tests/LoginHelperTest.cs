/*
 * Starts an identity provider and a log server on free loopback ports. It writes two meta
 * documents into a temporary folder that differ only in the REST feature flag, and points
 * ConfigurationManager at one of them per test. Login reads the identity provider address and
 * security domain from that meta and calls LoginHelper.LoginIpService. The resulting context is
 * then used to build a log browser whose domain list must be exactly the meta domain. A wrong
 * password and a user lacking the role must fail with distinct exception types.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using IdentityProvider;
using LogService;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;
using PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Exceptions;
using ExecutionContext = PRIVITIA.Welfare.Common.ExecutionContext;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Tests
{
    /// <summary>
    /// The Control Center's login (LoginHelper.LoginIpService, given what 017's StartViewModel gives it: the domain's
    /// Public.Address.clyde, meta domain and PCC.Ciceron.SecurityDomain) against the IdentityProvider stand-in, found
    /// through a file:// meta source, over WCF and over REST (the feature System_UseRestIpService); then the context
    /// it gives to the log pages, whose browser (built as 017's GatewayFactory builds it) lists the LogService
    /// stand-in's domains with an artifact of the identity provider, which the log service has it resolve.
    /// </summary>
    [TestClass]
    public class LoginHelperTest
    {
        private const string MetaDomain = "kommun1";
        private const string Role = "TSS.Systemadministratör";
        private static IdentityProviderServer _idp;
        private static LogServer _logService;
        private static string _directory;

        /// <summary>
        /// Binding port 0 lets the OS choose a port; releasing it right away lets a server take
        /// that number.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [ClassInitialize]
        public static void StartServers(TestContext context)
        {
            // A random key per run, given to the identity provider server and written into the
            // Hmac key element of both meta documents.
            var hmacKey = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            var store = new IdentityStore("clyde");
            // Only the first user holds Role, which Login asks to activate; the second has just
            // Reader, for the refused-role case.
            store.AddUser("anna", "secret", new[] { "Reader", Role });
            store.AddUser("bo", "secret", new[] { "Reader" });
            _idp = new IdentityProviderServer(FreePort(), store, hmacKey);
            // The log service is given only the scheme, host and port of the identity provider
            // URL; GetLeftPart with Authority drops any path.
            _logService = new LogServer(FreePort()) { IdentityProvider = new Uri(_idp.Url).GetLeftPart(UriPartial.Authority) };
            // One syslog entry under the meta domain, so GetDomains has exactly that domain to
            // list.
            _logService.Store.AddSysLog(new[] { new SysLogItem { Domain = MetaDomain, Source = "Titan", Message = "started", LogTime = DateTime.Now } });

            _directory = Path.Combine(Path.GetTempPath(), "logintest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_directory);
            foreach (var name in new[] { "wcf", "rest" })
            {
                // The document carries the syslog service uri, the Hmac key, the REST identity
                // feature, the security domain that ends up as CiceronSecurityDomain, and the
                // public addresses of both servers. Only the feature value differs between the two
                // files.
                File.WriteAllText(Path.Combine(_directory, name + ".xml"), @"<Meta>
  <Common><Services><SysLog><SysLogServiceUri>file://dev/null</SysLogServiceUri></SysLog>
    <IdentityProvider><Hmac><Key>" + hmacKey + @"</Key></Hmac></IdentityProvider></Services>
    <Features><System_UseRestIpService>" + (name == "rest" ? "true" : "false") + @"</System_UseRestIpService></Features></Common>
  <PCC><Ciceron><SecurityDomain>TSS</SecurityDomain></Ciceron></PCC>
  <Public><Address><clyde>" + _idp.Url + "</clyde><log_service>" + _logService.Url + @"</log_service></Address></Public>
</Meta>");
            }
        }

        [ClassCleanup]
        public static void StopServers()
        {
            _idp?.Dispose();
            _logService?.Dispose();
            // The recursive delete removes both meta files along with the folder.
            Directory.Delete(_directory, true);
        }

        private static void UseMeta(string name)
        {
            // MetaServiceLocal is cleared whenever the uri is switched, so each test picks its
            // meta file afresh.
            ConfigurationManager.MetaServiceLocal = null;
            ConfigurationManager.MetaServiceUri = new Uri(Path.Combine(_directory, name + ".xml"));
        }

        // as 017's StartViewModel calls it, with the domain's values as its ConfigurationManagerHelper reads them
        private static ExecutionContext Login(string user, string password)
        {
            var reader = ConfigurationManager.GetReader(MetaDomain);
            // Role is the role to activate after authentication; the user id, security domain and
            // meta domain end up in the returned context.
            return LoginHelper.LoginIpService(reader.ReadString("Public.Address.clyde"), MetaDomain, reader.ReadString("PCC.Ciceron.SecurityDomain"), user, password, Role);
        }

        [TestMethod]
        [DataRow("wcf")]
        [DataRow("rest")]
        public void LoginGivesTheContextTheLogPagesBrowseWith(string transport)
        {
            UseMeta(transport);

            var context = Login("anna", "secret");

            Assert.AreEqual("anna", context.Properties["UserId"]);
            Assert.AreEqual("TSS", context.Properties["CiceronSecurityDomain"]);
            Assert.AreEqual(MetaDomain, context.CurrentDomain.DomainId);

            // The log service address is read through the logged-in context's domain, so the
            // context must carry the meta domain for the browser to find the service.
            var logService = ConfigurationManager.GetReader(context.CurrentDomain).ReadUri("Public.Address.log_service");
            var browser = new SysLogBrowserRestClient(logService, "PRIVITIA.Welfare.LifecareInstaller.LogBrowser.TSSIDP", context);
            CollectionAssert.AreEqual(new[] { MetaDomain }, browser.GetDomains());
        }

        [TestMethod]
        public void WrongPasswordAndMissingRoleAreRefused()
        {
            UseMeta("wcf");

            // Authentication failure and role activation failure surface as different exception
            // types; ThrowsExactly makes a subclass fail the check.
            Assert.ThrowsExactly<LoginException>(() => Login("anna", "guess"));
            Assert.ThrowsExactly<ActivateRoleException>(() => Login("bo", "secret"));
        }
    }
}

/*
 * Tests the async client as AddTss registers it, against a TssServer started once for the class.
 * In-memory configuration gives the host, port and domain behind GetSecurityService, and a mocked
 * configuration manager gives the same server's address and domain when "META" is asked for
 * through GetSecurityServiceAsync. Each test opens and disposes its own services. The import tests
 * run scripts through IStandardImportEngine after a fixed connect prelude, so the script's own
 * results start after the prelude's results.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Velletec.MetaService.Client.Abstractions;
using Velletec.TSS.Client.Abstractions;
using IConfigurationManager = Velletec.MetaService.Client.Abstractions.IConfigurationManager;

namespace Velletec.TSS.Client.Tests
{
    /// <summary>
    /// The async TSS client (026) as AddTss registers it, against the TSS stand-in (stubs/TssServer).
    /// </summary>
    [TestClass]
    public class TssClientTest
    {
        /// <summary>
        /// Static because ClassInitialize and ClassCleanup are static; all tests share this server
        /// and provider.
        /// </summary>
        private static TssServer.Server _server;
        private static ServiceProvider _services;

        [ClassInitialize]
        public static void StartServer(TestContext context)
        {
            var store = new TssServer.Store("TSS");
            store.AddUser("admin", "secret", "SysRole");
            // "clerk" is the account whose password SetPasswordChangesTheLogin changes from "old"
            // to "new" in the shared store.
            store.AddUser("clerk", "old");
            _server = new TssServer.Server(0, store);
            _server.Start();

            // Invariant culture keeps the port digits free of culture-specific formatting.
            var configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string>
                {
                    { "TssHost", "127.0.0.1" },
                    { "TssPort", _server.Port.ToString(CultureInfo.InvariantCulture) },
                    { "TssDomain", "TSS" },
                })
                .Build();

            // the meta service names the same server for the domain "META"
            var item = new Mock<IConfigurationItem>();
            // The meta item carries the server's Address, which GetSecurityServiceAsync("META")
            // must resolve into HostName and Port.
            item.Setup(i => i.Value).Returns(_server.Address);
            var domainItem = new Mock<IConfigurationItem>();
            domainItem.Setup(i => i.Value).Returns("TSS");
            var reader = new Mock<IConfigurationReader>();
            // TryGetItemAsync gives back a (found, item) pair; both keys report found.
            reader.Setup(r => r.TryGetItemAsync("PCC.Ciceron.SecurityServer")).ReturnsAsync((true, item.Object));
            reader.Setup(r => r.TryGetItemAsync("PCC.Ciceron.SecurityDomain")).ReturnsAsync((true, domainItem.Object));
            var configurationManager = new Mock<IConfigurationManager>();
            // Only the "META" reader with a null third argument is set up; any other call gets
            // Moq's default value.
            configurationManager.Setup(m => m.GetReaderAsync("META", It.IsAny<bool>(), null)).ReturnsAsync(reader.Object);

            // The configuration and the manager are registered before AddTss, so the services it
            // adds can resolve them from the provider.
            _services = new ServiceCollection()
                .AddSingleton<IConfiguration>(configuration)
                .AddSingleton(configurationManager.Object)
                .AddTss()
                .BuildServiceProvider();
        }

        [ClassCleanup]
        public static void StopServer()
        {
            // The provider is disposed first, taking its disposable singletons with it, and then
            // the server.
            _services.Dispose();
            _server.Dispose();
        }

        /// <summary>
        /// Gives a new service logged in as admin; the caller must dispose it.
        /// </summary>
        private static async Task<ISecurityService> ConnectAsync()
        {
            var service = _services.GetRequiredService<ISecurityManager>().GetSecurityService();
            await service.ConnectAsync("admin", "secret");
            return service;
        }

        [TestMethod]
        public async Task SecurityServiceLogsInAndReadsObjectData()
        {
            using (var service = await ConnectAsync())
            {
                Assert.AreEqual("admin", service.UserId);
                // SecurityId carries the port the service connected to.
                Assert.AreEqual(_server.Port, service.SecurityId.Port);
                Assert.AreEqual("TSS", service.GetProperty("Domain"));

                // The system role is activated before objects are created.
                await service.ActivateRoleAsync("SysRole");
                using (var created = await service.CreateObjectAsync("Reader.Group", SecurityObjectType.Group))
                {
                    Assert.IsTrue(await created.WriteAsync("Info", "Name", "Readers", WriteAttribute.Public));
                }

                using (var obj = await service.OpenObjectAsync("Reader.Group", SecurityObjectType.Group, OpenAttribute.OpenForRead))
                {
                    Assert.AreEqual("Readers", await obj.ReadAsync("Info", "Name", "none", ReadAttribute.Public));
                    // A key that does not exist yields the default passed in, here "none".
                    Assert.AreEqual("none", await obj.ReadAsync("Info", "Missing", "none", ReadAttribute.Public));
                    // An empty key lists every item of the "Info" section, which holds only "Name"
                    // here.
                    var item = (await obj.GetDataItemsAsync("Info", "", ReadAttribute.Public)).Single();
                    Assert.AreEqual("Name=Readers", item.Key + "=" + item.Value);
                }
            }
        }

        [TestMethod]
        public async Task SecurityManagerFindsTheServerThroughTheMetaService()
        {
            using (var service = await _services.GetRequiredService<ISecurityManager>().GetSecurityServiceAsync("META"))
            {
                Assert.AreEqual("127.0.0.1", service.HostName);
                Assert.AreEqual(_server.Port, service.Port);
                await service.ConnectAsync("admin", "secret");
                // VerifyPasswordAsync checks against the logged-in user's password and gives true
                // for "secret", false for anything else.
                Assert.IsTrue(await service.VerifyPasswordAsync("secret"));
                Assert.IsFalse(await service.VerifyPasswordAsync("wrong"));
            }
        }

        [TestMethod]
        public async Task WrongPasswordEndsInTheServerStatus()
        {
            var service = _services.GetRequiredService<ISecurityManager>().GetSecurityService();
            // The server's refusal arrives as a TssException whose message is the server's status
            // text.
            var e = await Assert.ThrowsExactlyAsync<TssException>(() => service.ConnectAsync("admin", "wrong"));
            Assert.AreEqual("invalid password", e.Message);
            // The service is still disposed even though it never logged in.
            service.Dispose();
        }

        [TestMethod]
        public async Task SetPasswordChangesTheLogin()
        {
            using (var service = _services.GetRequiredService<ISecurityManager>().GetSecurityService())
            {
                await service.ConnectAsync("clerk", "old");
                // After the change, a new service logs in with "new", which shows the password was
                // stored on the server.
                Assert.IsTrue(await service.SetPasswordAsync("old", "new"));
            }
            using (var service = _services.GetRequiredService<ISecurityManager>().GetSecurityService())
            {
                await service.ConnectAsync("clerk", "new");
                Assert.AreEqual("clerk", service.UserId);
            }
        }

        /// <summary>
        /// The comment line gives no result, so SetServer, Connect and ActivateRole are results 0
        /// to 2 and the script's lines begin at index 3.
        /// </summary>
        private static Task<IEnumerable<ImportStatus>> ImportAsync(params string[] lines)
        {
            // The engine runs the script on a new service from the manager.
            var engine = _services.GetRequiredService<IStandardImportEngine>();
            var service = _services.GetRequiredService<ISecurityManager>().GetSecurityService();
            return engine.ImportAsync(service, new[]
            {
                "// connect as the installer does",
                "SetServer|" + _server.Address,
                "Connect|admin@TSS|secret",
                "ActivateRole|SysRole",
            }.Concat(lines));
        }

        [TestMethod]
        public async Task ImportCreatesTheObjectsTheScriptNames()
        {
            var results = (await ImportAsync(
                "CreateObject|Imp.Group|TSS_GROUP",
                "CreateObject|Imp.Url|CSS_URL",
                "WriteData|Imp.Group|TSS_GROUP|*|*|Info|Name|Imported",
                "CreateObject|Imp.Group|TSS_GROUP")).ToList();

            // The Connect result shows the password masked as "****".
            Assert.AreEqual("Connect('admin@TSS', '****')", results[1].Command);
            CollectionAssert.AreEqual(
                new[] { StatusCode.Success, StatusCode.Success, StatusCode.Success, StatusCode.Success, StatusCode.Success },
                results.Take(5).Select(r => r.Code).ToArray());
            // With four prelude lines and four script lines there are seven results: indexes 0 to
            // 4 from Take(5), then 5 for the WriteData and 6 for the second CreateObject.
            Assert.AreEqual(StatusCode.Success, results[5].Code);
            // Creating an object that already exists ends in NoError, not in a failure.
            Assert.AreEqual(StatusCode.NoError, results[6].Code, "the object exists already");

            using (var service = await ConnectAsync())
            {
                Assert.IsTrue(await service.IsObjectAsync("Imp.Group", SecurityObjectType.Group));
                Assert.IsTrue(await service.IsObjectAsync("Imp.Url", SecurityObjectType.Url));
                // The URL object is found only under its own type.
                Assert.IsFalse(await service.IsObjectAsync("Imp.Url", SecurityObjectType.Group));
                using (var obj = await service.OpenObjectAsync("Imp.Group", SecurityObjectType.Group, OpenAttribute.OpenForRead))
                {
                    Assert.AreEqual("Imported", await obj.ReadAsync("Info", "Name", null, ReadAttribute.Public));
                }
            }
        }

        [TestMethod]
        public async Task FindDataWithOnlyAnIdLooksInAllTypes()
        {
            var results = (await ImportAsync(
                "CreateObject|Find.Group|TSS_GROUP",
                "WriteData|Find.Group|TSS_GROUP|*|*|Info|Name|Found",
                "FindData|Find.Group")).ToList();

            Assert.AreEqual(StatusCode.Success, results.Last().Code, results.Last().Description);
            // The FindData output holds a WriteData line that would recreate the data found.
            StringAssert.Contains(results.Last().Output, "WriteData|Find.Group|TSS_GROUP|*|*|Info|Name|Found");
        }

        [TestMethod]
        public async Task MalformedCommandEndsInImportException()
        {
            // A command with too few fields ends in a result with a description, not in an
            // exception.
            var result = (await ImportAsync("CreateObject|Bad.Group")).Last();

            Assert.AreEqual("CreateObject|Bad.Group", result.Command);
            Assert.AreEqual("Invalid createobject command: CreateObject|Bad.Group", result.Description);

            var e = await Assert.ThrowsExactlyAsync<ImportException>(() => ImportAsync("WriteData|Bad.Group|TSS_GROUP|*"));
            // This malformed WriteData throws instead; the command in the exception shows the type
            // as "5".
            Assert.AreEqual("WriteData|Bad.Group|5|*", e.Command);
        }

        [TestMethod]
        public void ObjectTypesParseFromScriptNames()
        {
            // FromString accepts script names such as "TSS_ROLE", numbers such as "11" and enum
            // names such as "All", and throws TssException on an unknown name.
            Assert.AreEqual(SecurityObjectType.Role, "TSS_ROLE".FromString());
            Assert.AreEqual(SecurityObjectType.Url, "11".FromString());
            Assert.AreEqual(SecurityObjectType.All, "All".FromString());
            Assert.ThrowsExactly<TssException>(() => "NoSuchType".FromString());
        }
    }
}

/*
 * Starts a TssServer.Server on port 0 whose store holds admin with SysRole, guest with no role,
 * and clerk with password "old". The tests exercise the SecurityService client against it. Connect
 * asks NameService for "tss", takes the first answer's host and port, and logs in. Each test opens
 * its own sessions and disposes them. The tests cover login, password changes, role activation,
 * object data, containment and authority links, an import script and the log. Each test uses its
 * own object names, because the store is shared by the whole class.
 */
using System;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.Common.TSS.Exceptions;

namespace PRIVITIA.Welfare.Common.TSS.Tests
{
    /// <summary>
    /// The TSS client against the TSS stand-in (stubs/TssServer): the server's address is found
    /// through NameService.Lookup, as the installer does it.
    /// </summary>
    [TestClass]
    public class SecurityServiceTest
    {
        private static TssServer.Server _server;

        [ClassInitialize]
        public static void StartServer(TestContext context)
        {
            var store = new TssServer.Store("TSS");
            store.AddUser("admin", "secret", "SysRole");
            store.AddUser("guest", "guest");
            store.AddUser("clerk", "old");
            _server = new TssServer.Server(0, store);
            _server.Start();
        }

        [ClassCleanup]
        public static void StopServer() => _server.Dispose();

        private static SecurityService Connect(string user = "admin", string password = "secret")
        {
            // The first lookup result is taken; LookupAnswersTheTssAddress checks that there is
            // exactly one.
            var tss = new NameService(new[] { new TnsServerAddress { Address = _server.Address } }).Lookup("tss").First();
            var service = new SecurityService(tss.ServiceAddress.Host, tss.ServiceAddress.Port, "TSS");
            service.Connect(user, password);
            return service;
        }

        [TestMethod]
        public void LookupAnswersTheTssAddress()
        {
            var tss = new NameService(new[] { new TnsServerAddress { Address = _server.Address } }).Lookup("tss").Single();

            // The answer carries the loopback host and the server's own port. An unknown name such
            // as "tev" gives an empty result, not an exception.
            Assert.AreEqual("127.0.0.1", tss.ServiceAddress.Host);
            Assert.AreEqual(_server.Port, tss.ServiceAddress.Port);
            Assert.IsFalse(new NameService(new[] { new TnsServerAddress { Address = _server.Address } }).Lookup("tev").Any());
        }

        [TestMethod]
        public void LoginSetsUserAndSecurityId()
        {
            using (var service = Connect())
            {
                Assert.AreEqual("admin", service.User);
                // SecurityId reports the port of the server the session logged in to.
                Assert.AreEqual(_server.Port, service.SecurityId.Port);
                Assert.AreEqual("TSS", service.GetProperty("Domain"));
                // A wrong password makes VerifyPassword return false rather than throw.
                Assert.IsTrue(service.VerifyPassword("secret"));
                Assert.IsFalse(service.VerifyPassword("wrong"));
            }
        }

        [TestMethod]
        public void SetPasswordChangesTheLogin()
        {
            using (var service = Connect("clerk", "old"))
            {
                // With a wrong old password, SetPassword returns false and the password is
                // unchanged; with the right one it becomes "new".
                Assert.IsFalse(service.SetPassword("wrong", "new"));
                Assert.IsTrue(service.SetPassword("old", "new"));
            }
            // After the change, "new" logs in and "old" throws TssException.
            Connect("clerk", "new").Dispose();
            Assert.ThrowsExactly<TssException>(() => Connect("clerk", "old"));
        }

        [TestMethod]
        public void WrongPasswordIsRefused()
        {
            // Dispose is reached only if the login succeeds. The expected path throws from Connect
            // with LogonInvalidPassword.
            var x = Assert.ThrowsExactly<TssException>(() => Connect("admin", "wrong").Dispose());
            Assert.AreEqual((int)TssStatus.LogonInvalidPassword, x.Status.Code);
        }

        [TestMethod]
        public void ActivateRoleOfTheUser()
        {
            using (var service = Connect())
            {
                // SysRole belongs to admin, so activation succeeds and Role reports it. guest has
                // no roles and gets NotValidRole.
                service.ActivateRole("SysRole");
                Assert.AreEqual("SysRole", service.Role.Id);
            }
            using (var guest = Connect("guest", "guest"))
            {
                var x = Assert.ThrowsExactly<TssException>(() => guest.ActivateRole("SysRole"));
                Assert.AreEqual((int)TssStatus.NotValidRole, x.Status.Code);
            }
        }

        [TestMethod]
        public void CreateOpenWriteAndReadData()
        {
            using (var service = Connect())
            {
                service.ActivateRole("SysRole");
                // The object is created under the active role and disposed before it is reopened
                // for reading.
                using (var created = service.CreateObject("Test.Konfiguration", SecurityObjectType.Service))
                {
                    Assert.IsTrue(created.Write("Cloud", "Domain", "d1", WriteAttribute.Global));
                    Assert.IsTrue(created.Write("Cloud", "Count", 3, WriteAttribute.Private));
                }
                Assert.IsTrue(service.IsObject("Test.Konfiguration", SecurityObjectType.Service));
                using (var opened = service.OpenObject("Test.Konfiguration", SecurityObjectType.Service, OpenAttribute.Read))
                {
                    // Each item is read back with the same Global or Private attribute it was
                    // written with.
                    Assert.AreEqual("d1", opened.Read("Cloud", "Domain", "none", ReadAttribute.Global));
                    Assert.AreEqual(3, opened.Read("Cloud", "Count", 0, ReadAttribute.Private));
                    // A missing item returns the supplied default instead of failing.
                    Assert.AreEqual("none", opened.Read("Cloud", "Other", "none", ReadAttribute.Global));
                    // Combining Private and Global lists both items, Count before Domain.
                    CollectionAssert.AreEqual(new[] { "Count", "Domain" },
                        opened.GetDataItems("Cloud", "", ReadAttribute.Private | ReadAttribute.Global).Select(d => d.Key).ToArray());
                    // The object was opened with OpenAttribute.Read, so the write returns false.
                    Assert.IsFalse(opened.Write("Cloud", "Domain", "d2", WriteAttribute.Global));
                }
            }
        }

        [TestMethod]
        public void CreateNeedsARoleAndOpenAnExistingObject()
        {
            using (var service = Connect("guest", "guest"))
            {
                // guest has no active role, so CreateObject throws TssOpenException with
                // NoAuthorityCreate.
                var x = Assert.ThrowsExactly<TssOpenException>(() => service.CreateObject("Guest.Object", SecurityObjectType.Service));
                Assert.AreEqual((int)TssStatus.NoAuthorityCreate, x.Status.Code);
                Assert.IsFalse(service.IsObject("No.Such.Object", SecurityObjectType.Service));
            }
        }

        [TestMethod]
        public void ContainmentsAndAuthoritiesListWhatWasAdded()
        {
            using (var service = Connect())
            {
                service.ActivateRole("SysRole");
                using (var group = service.CreateObject("Link.Group", SecurityObjectType.Role))
                using (var role = service.CreateObject("Link.Role", SecurityObjectType.Role))
                using (var user = service.CreateObject("Link.User", SecurityObjectType.User))
                {
                    // The links are user in role, then role in group. Adding the same pair a
                    // second time returns false.
                    Assert.IsTrue(user.AddContainment(role));
                    Assert.IsTrue(role.AddContainment(group));
                    Assert.IsFalse(user.AddContainment(role));
                    Assert.IsTrue(role.AddAuthority(user));

                    // Descendent on its own lists only the direct container, Link.Role.
                    CollectionAssert.AreEqual(new[] { "Link.Role" }, user.GetContainments("", SecurityObjectType.All, EnumAttribute.Descendent).Select(c => c.Id).ToArray());
                    // Adding Deep and filtering to roles follows the chain on to Link.Group.
                    CollectionAssert.AreEqual(new[] { "Link.Role", "Link.Group" }, user.GetContainments("", SecurityObjectType.Role, EnumAttribute.Descendent | EnumAttribute.Deep).Select(c => c.Id).ToArray());
                    // Owner reverses the direction, so the role lists the user it contains.
                    CollectionAssert.AreEqual(new[] { "Link.User" }, role.GetContainments("", SecurityObjectType.All, EnumAttribute.Owner).Select(c => c.Id).ToArray());
                    // The authority added with role.AddAuthority(user) is found when filtered by
                    // the id Link.User.
                    CollectionAssert.AreEqual(new[] { "Link.User" }, role.GetAuthorities("Link.User", SecurityObjectType.User, EnumAttribute.Descendent).Select(a => a.Id).ToArray());
                    // the creating role holds authority over what it created
                    CollectionAssert.AreEqual(new[] { "SysRole", "Link.Role" }, user.GetAuthorities("", SecurityObjectType.Role, EnumAttribute.Owner).Select(a => a.Id).ToArray());

                    // Each link can be removed once; the second RemoveAuthority returns false, and
                    // afterwards both lists are empty.
                    Assert.IsTrue(user.RemoveContainment(role));
                    Assert.IsTrue(role.RemoveAuthority(user));
                    Assert.IsFalse(role.RemoveAuthority(user));
                    Assert.AreEqual(0, user.GetContainments("", SecurityObjectType.All, EnumAttribute.Descendent).Count());
                    Assert.AreEqual(0, role.GetAuthorities("", SecurityObjectType.All, EnumAttribute.Descendent).Count());
                }
                // DeleteAttribute.All removes the user, after which IsObject reports it gone.
                Assert.IsTrue(service.DeleteObject("Link.User", SecurityObjectType.User, DeleteAttribute.All));
                Assert.IsFalse(service.IsObject("Link.User", SecurityObjectType.User));
            }
        }

        [TestMethod]
        public void ImportScriptCreatesAndWritesObjects()
        {
            // Five lines are expected to return 1. WriteDataOnce on an item that already holds a
            // value returns 0 and leaves "d9" in place.
            var script = new[]
            {
                "SetServer|" + _server.Address, "Connect|admin@TSS|secret", "ActivateRole|SysRole",
                "CreateObject|Script.Obj|TSS_SERVICE", "WriteData|Script.Obj|TSS_SERVICE|*|*|Cloud|Domain|d9",
                "WriteDataOnce|Script.Obj|TSS_SERVICE|*|*|Cloud|Domain|other",
            };

            var statuses = ImportEngine.Import(null, script).ToList();

            CollectionAssert.AreEqual(new[] { 1, 1, 1, 1, 1, 0 }, statuses.Select(st => st.Code).ToArray());
            using (var service = Connect())
            using (var obj = service.OpenObject("Script.Obj", SecurityObjectType.Service, OpenAttribute.Read))
            {
                // The value written by the script with * arguments reads back under
                // ReadAttribute.Public.
                Assert.AreEqual("d9", obj.Read("Cloud", "Domain", "", ReadAttribute.Public));
            }
        }

        [TestMethod]
        public void WriteLogAndReadItBack()
        {
            // Log items are queried by today's local date in yyyy-MM-dd form.
            var today = DateTime.Now.ToString("yyyy-MM-dd");
            using (var service = Connect())
            {
                service.ActivateRole("SysRole");
                service.WriteLog("installed TCC", 4);
                service.WriteLog("configured TCC", 8);

                // Filtering on the "TCC" suffix drops log lines written by other tests on the same
                // server.
                var items = service.GetLogItems(today).Where(l => l.Text.EndsWith("TCC")).ToList();

                CollectionAssert.AreEqual(new[] { "installed TCC", "configured TCC" }, items.Select(l => l.Text).ToArray());
                // User and Role of each entry come from the session that wrote it.
                Assert.AreEqual("admin", items[0].User);
                Assert.AreEqual("SysRole", items[0].Role);
                // The second WriteLog argument comes back as Type, so the second entry has 8.
                Assert.AreEqual(8, items[1].Type);
            }
        }
    }
}

/*
 * Runs TssHandler against an in-process TssServer that ClassInitialize starts once for the whole
 * class on a port the OS picks. The setup seeds an admin holding a system role and one ordinary
 * user, then uses a raw SecurityService to create the service and role objects the handler uses.
 * Every test shares that store, so accounts made in one test remain for the others unless deleted,
 * and each test uses its own ids. Some tests check the handler's results by reading the objects
 * back through a separate admin SecurityService.
 */
using System;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.Titan.Misc.Container;
using PRIVITIA.Welfare.Titan.Paas.Ad;
using Tss = PRIVITIA.Welfare.Common.TSS;

namespace PRIVITIA.Welfare.Titan.Tests
{
    /// <summary>TssHandler through the TitanCLR stand-in against the TSS stand-in (stubs/TssServer).</summary>
    [TestClass]
    public class TssHandlerTest
    {
        /// <summary>
        /// Static because ClassInitialize and ClassCleanup are static, and every test connects to
        /// this one server.
        /// </summary>
        private static TssServer.Server _server;

        [ClassInitialize]
        public static void StartServer(TestContext context)
        {
            // Both users live in the "TSS" domain, and only "admin" gets "SysRole".
            var store = new TssServer.Store("TSS");
            store.AddUser("admin", "secret", "SysRole");
            store.AddUser("tolv01", "x");
            // Port 0 lets the OS choose; the tests then read Port and Address from the server.
            _server = new TssServer.Server(0, store);
            _server.Start();
            // the objects a TCC installation has: configuration, id table and the unit roles
            using (var admin = new Tss.SecurityService("127.0.0.1", _server.Port, "TSS"))
            {
                admin.Connect("admin", "secret");
                // The admin activates its system role before creating the objects.
                admin.ActivateRole("SysRole");
                // The returned objects are disposed at once, because only their existence matters.
                admin.CreateObject("TSS.Konfiguration", SecurityObjectType.Service).Dispose();
                admin.CreateObject("TSS.TssIdTabell", SecurityObjectType.Service).Dispose();
                admin.CreateObject("VoO.BehörighetsansvarigBas", SecurityObjectType.Role).Dispose();
                admin.CreateObject("@Samtliga.Roller", SecurityObjectType.Role).Dispose();
            }
        }

        /// <summary>
        /// CreateWithAdUser stores AD user "ad" + tssId, which is the value GetUsableUsers is
        /// expected to map the id to.
        /// </summary>
        private static void CreateWithAdUser(ITssHandler tss, string tssId, string unit)
        {
            tss.CreateAccount(tssId, "Name " + tssId, "", unit);
            tss.WriteAdCredentials(new TssIdpUser("", "0180", "", tssId, "Name " + tssId,
                new Credentials { User = "ad" + tssId, Password = "p", Domain = "d" }));
        }

        [ClassCleanup]
        public static void StopServer() => _server.Dispose();

        [TestMethod]
        public void SetUnavailable_MakesAnExistingUserUnavailable()
        {
            // Each test gets its own handler from the factory and disposes it when done.
            using (var tss = new TssHandlerFactoryImpl().CreateTssHandler(_server.Address, "admin", "secret", "TSS"))
            {
                Assert.IsTrue(tss.TssIdExist("tolv01"));
                Assert.IsFalse(tss.TssIdExist("nobody"));
                Assert.IsTrue(tss.TssIdAvailable("tolv01"));
                // The user still exists afterwards; only its availability changes.
                tss.SetUnavailable("tolv01");
                Assert.IsFalse(tss.TssIdAvailable("tolv01"));
            }
        }

        [TestMethod]
        public void CreateAccount_ListedByGetUsableUsersUntilDeleted()
        {
            using (var tss = new TssHandlerFactoryImpl().CreateTssHandler(_server.Address, "admin", "secret", "TSS"))
            {
                // The two accounts differ only in unit, so the checks below show how the unit
                // decides role membership.
                CreateWithAdUser(tss, "voo01", "VoO");
                CreateWithAdUser(tss, "bramezo01", "Bramezo");

                var usable = tss.GetUsableUsers();
                Assert.AreEqual("advoo01", usable["voo01"]);
                Assert.AreEqual("adbramezo01", usable["bramezo01"]);
                using (var admin = new Tss.SecurityService("127.0.0.1", _server.Port, "TSS"))
                {
                    admin.Connect("admin", "secret");
                    using (var user = admin.OpenObject("bramezo01", SecurityObjectType.User, OpenAttribute.Read))
                    {
                        // The "Bramezo" account is expected to be contained only in
                        // "@Samtliga.Roller".
                        CollectionAssert.AreEqual(new[] { "@Samtliga.Roller" }, user.GetContainments("", SecurityObjectType.Role, EnumAttribute.Descendent).Select(c => c.Id).ToArray());
                    }
                    using (var role = admin.OpenObject("VoO.BehörighetsansvarigBas", SecurityObjectType.Role, OpenAttribute.Read))
                    {
                        // Only the "VoO" account is expected to appear among the authorities of
                        // "VoO.BehörighetsansvarigBas".
                        CollectionAssert.AreEqual(new[] { "voo01" }, role.GetAuthorities("", SecurityObjectType.User, EnumAttribute.Descendent).Select(a => a.Id).ToArray());
                    }
                }

                // After deletion the account is gone from both TssIdExist and GetUsableUsers,
                // while the other account stays.
                tss.DeleteAccount("bramezo01");
                Assert.IsFalse(tss.TssIdExist("bramezo01"));
                Assert.IsFalse(tss.GetUsableUsers().ContainsKey("bramezo01"));
                Assert.IsTrue(tss.GetUsableUsers().ContainsKey("voo01"));
            }
        }

        [TestMethod]
        public void GetUsableUsers_KeepsAUserWithABlankLastLogonTime()
        {
            using (var tss = new TssHandlerFactoryImpl().CreateTssHandler(_server.Address, "admin", "secret", "TSS"))
            {
                CreateWithAdUser(tss, "logon01", "VoO");
                using (var admin = new Tss.SecurityService("127.0.0.1", _server.Port, "TSS"))
                {
                    admin.Connect("admin", "secret");
                    using (var user = admin.OpenObject("logon01", SecurityObjectType.User, OpenAttribute.Write))
                    {
                        // Fourteen spaces make a blank last logon time; GetUsableUsers must still
                        // list the user.
                        user.Write("Logon", "LastLogonTime", "              ", WriteAttribute.Global);
                    }
                }

                Assert.AreEqual("adlogon01", tss.GetUsableUsers()["logon01"]);
                // Deleting the account keeps the shared store free of this test's user.
                tss.DeleteAccount("logon01");
            }
        }

        [TestMethod]
        public void SetUserIdpState_RefusesAnHsaIdMappedToAnotherUser()
        {
            using (var tss = new TssHandlerFactoryImpl().CreateTssHandler(_server.Address, "admin", "secret", "TSS"))
            {
                tss.CreateAccount("hsa01", "A", "", "VoO");
                tss.CreateAccount("hsa02", "B", "", "VoO");
                // The id is given in lower case, as it might arrive from input.
                var hsaId = new HsaId("se2321000016-7t5x");
                tss.UpdateAccount("hsa01", new PersonId[] { hsaId }, out _);

                // For the user that already holds the id, the call is expected to return false.
                Assert.IsFalse(tss.SetUserIdpState("hsa01", hsaId, true));
                // Giving the same id to a second account throws, and the message names the current
                // holder.
                var e = Assert.ThrowsExactly<Exception>(() => tss.SetUserIdpState("hsa02", hsaId, true));
                StringAssert.Contains(e.Message, "already exist for user hsa01");
                Assert.IsTrue(tss.IsIdpUser("hsa01"));
                Assert.IsFalse(tss.IsIdpUser("hsa02"));
            }
        }

        [TestMethod]
        public void Constructor_RefusesWrongPassword()
        {
            // With a wrong password the constructor throws a plain Exception carrying this
            // message.
            var e = Assert.ThrowsExactly<Exception>(() => new TssHandler(_server.Address, "admin", "wrong", "TSS"));
            Assert.AreEqual("Not able to connect to tss", e.Message);
        }
    }
}

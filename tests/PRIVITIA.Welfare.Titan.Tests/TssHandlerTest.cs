using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Titan.Paas.Ad;

namespace PRIVITIA.Welfare.Titan.Tests
{
    /// <summary>TssHandler through the TitanCLR stand-in against the TSS stand-in (stubs/TssServer).</summary>
    [TestClass]
    public class TssHandlerTest
    {
        private static TssServer.Server _server;

        [ClassInitialize]
        public static void StartServer(TestContext context)
        {
            var store = new TssServer.Store("TSS");
            store.AddUser("admin", "secret", "SysRole");
            store.AddUser("tolv01", "x");
            _server = new TssServer.Server(0, store);
            _server.Start();
        }

        [ClassCleanup]
        public static void StopServer() => _server.Dispose();

        [TestMethod]
        public void SetUnavailable_MakesAnExistingUserUnavailable()
        {
            using (var tss = new TssHandlerFactoryImpl().CreateTssHandler(_server.Address, "admin", "secret", "TSS"))
            {
                Assert.IsTrue(tss.TssIdExist("tolv01"));
                Assert.IsFalse(tss.TssIdExist("nobody"));
                Assert.IsTrue(tss.TssIdAvailable("tolv01"));
                tss.SetUnavailable("tolv01");
                Assert.IsFalse(tss.TssIdAvailable("tolv01"));
            }
        }

        [TestMethod]
        public void Constructor_RefusesWrongPassword()
        {
            var e = Assert.ThrowsExactly<Exception>(() => new TssHandler(_server.Address, "admin", "wrong", "TSS"));
            Assert.AreEqual("Not able to connect to tss", e.Message);
        }
    }
}

/*
 * Runs ImportEngine.Import scripts against a TssServer.Server on port 0 whose store has one admin
 * user with SysRole. Run puts SetServer, Connect and ActivateRole lines before every script, so
 * the status array starts with their three results. The tests treat a Code of 1 as success. They
 * check that a second Connect works and that a line printed by BrowseObject can be fed back in as
 * a script line.
 */
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.Common.TSS.Tests
{
    /// <summary>
    /// Import scripts against the TSS stand-in (stubs/TssServer): reconnecting and browsing objects.
    /// </summary>
    [TestClass]
    public class ImportEngineTest
    {
        private static TssServer.Server _server;

        [ClassInitialize]
        public static void StartServer(TestContext context)
        {
            var store = new TssServer.Store("TSS");
            store.AddUser("admin", "secret", "SysRole");
            // With port 0 the server picks its own port; Run reads the result back from Address
            // for the SetServer line.
            _server = new TssServer.Server(0, store);
            _server.Start();
        }

        [ClassCleanup]
        public static void StopServer() => _server.Dispose();

        private static ImportEngine.ImportStatus[] Run(params string[] commands) =>
            ImportEngine.Import(null, new[] { "SetServer|" + _server.Address, "Connect|admin@TSS|secret", "ActivateRole|SysRole" }.Concat(commands)).ToArray();

        [TestMethod]
        public void SecondConnectUsesThePortOfTheServer()
        {
            var statuses = Run("Connect|admin@TSS|secret");

            // Four statuses: the three prefix lines plus the second Connect, and all must succeed.
            CollectionAssert.AreEqual(new[] { 1, 1, 1, 1 }, statuses.Select(st => st.Code).ToArray());
        }

        [TestMethod]
        public void BrowsedAuthorityLineImportsAgain()
        {
            var browse = Run("CreateObject|Browse.Role|TSS_ROLE", "CreateObject|Browse.User|TSS_USER",
                "AddAuthority|Browse.Role|Browse.User|TSS_USER", "BrowseObject|Browse.Role|TSS_ROLE").Last();
            // The output is split on '\n' and trimmed. Single fails unless exactly one
            // AddAuthority line names Browse.User.
            var line = browse.Output.Split('\n').Select(l => l.Trim()).Single(l => l.StartsWith("AddAuthority|") && l.Contains("Browse.User"));

            Assert.AreEqual("AddAuthority|Browse.Role|Browse.User|TSS_USER", line);
            // The authority is removed first so that the browsed line can add it again. Only the
            // last status, the one for the re-imported line, is checked.
            Assert.AreEqual(1, Run("RemoveAuthority|Browse.Role|Browse.User|TSS_USER", line).Last().Code);
        }

        [TestMethod]
        public void BrowseObjectTakesAnOptionWordAsThirdArgument()
        {
            var statuses = Run("CreateObject|Option.Role|TSS_ROLE", "BrowseObject|Option.Role|TSS_ROLE|all");

            Assert.AreEqual(1, statuses.Last().Code);
            // With "all" as the third argument, the browse output still contains the object's own
            // CreateObject line.
            StringAssert.Contains(statuses.Last().Output, "CreateObject|Option.Role|TSS_ROLE");
        }
    }
}

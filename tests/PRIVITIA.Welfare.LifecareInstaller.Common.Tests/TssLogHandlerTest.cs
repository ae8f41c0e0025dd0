/*
 * Exercises TssLogHandler against an in-process TSS server, started once for the class on a free
 * port with one user and one role. Connect logs in and activates the role, so every log item
 * written through it carries that user and role. The export test writes two items for the current
 * month, exports them, checks the CSV file's name and lines, and checks that the month is left
 * empty. The second test shows that a month not given as yyyyMM is refused.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Tests
{
    /// <summary>
    /// The TSS log exporter against the TSS stand-in (stubs/TssServer), started in-process.
    /// </summary>
    [TestClass]
    public class TssLogHandlerTest
    {
        /// <summary>
        /// Shared by all tests: it is created in StartServer and disposed in StopServer.
        /// </summary>
        private static TssServer.Server _server;

        [ClassInitialize]
        public static void StartServer(TestContext context)
        {
            var store = new TssServer.Store("TSS");
            store.AddUser("admin", "secret", "SysRole");
            // Port 0 lets the server take any free port, which Connect reads back from Port.
            _server = new TssServer.Server(0, store);
            _server.Start();
        }

        [ClassCleanup]
        public static void StopServer() => _server.Dispose();

        private static SecurityService Connect()
        {
            var service = new SecurityService("127.0.0.1", _server.Port, "TSS");
            service.Connect("admin", "secret");
            service.ActivateRole("SysRole");
            return service;
        }

        [TestMethod]
        public void ExportsTheMonthToItsFileAndDeletesIt()
        {
            // The items are written now, so the current month is the one that holds them.
            var month = DateTime.Now.ToString("yyyyMM");
            var dir = Path.Combine(Path.GetTempPath(), "tsslog-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var service = Connect())
                {
                    service.WriteLog("installed TCC", 4);
                    service.WriteLog("configured TCC", 8);
                    var months = 0;

                    // The callback counts the months exported. The test name and the last
                    // assertion tie the final true to deleting the exported items.
                    var count = new TssLogHandler(service, ";", (year, m) => months++).Export(month, dir, true);

                    Assert.AreEqual(2, count);
                    Assert.AreEqual(1, months, "only the month that has items is exported");
                    // The file is named from the year digits, a dash, the month digits, then
                    // ".TSS.csv".
                    var file = Path.Combine(dir, month.Substring(0, 4) + "-" + month.Substring(4, 2) + ".TSS.csv");
                    var lines = File.ReadAllLines(file);
                    Assert.AreEqual(2, lines.Length);
                    // Fields are joined with the ";" given to the handler. A line starts with user
                    // and role and ends with the message, the number written with it and a
                    // trailing separator.
                    StringAssert.StartsWith(lines[0], "admin;SysRole;");
                    StringAssert.EndsWith(lines[1], ";configured TCC;8;");
                    Assert.IsFalse(service.GetLogItems(month).Any(), "the exported items are deleted");
                }
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        [TestMethod]
        public void AMonthNotInYyyyMmIsRefused()
        {
            using (var service = Connect())
            {
                // A month containing a dash fails the format check with a plain Exception before
                // anything is exported.
                var exception = Assert.ThrowsExactly<Exception>(() => new TssLogHandler(service, ";").Export("2024-01", Path.GetTempPath(), false));
                Assert.AreEqual("Invalid lastMonth variable (yyyyMM)", exception.Message);
            }
        }
    }
}

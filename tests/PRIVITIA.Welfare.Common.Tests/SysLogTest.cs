/*
 * ClassInitialize creates a fresh temp directory, writes a meta file there whose SysLog target is
 * a file URI, and points ConfigurationManager at that meta file before any test runs. The
 * dispatcher appends items to the file, so tests poll it with WaitForLog instead of reading it
 * once. The log level is static and shared, so each test that depends on it sets it first, and
 * ClassCleanup sets it back to Error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.SysLogAgent;

namespace PRIVITIA.Welfare.Common.Tests
{
    /// <summary>
    /// SysLog pointed at a file (Common.Services.SysLog.SysLogServiceUri = file://... in the meta):
    /// the dispatcher appends the reported items to it, filtered by the log level.
    /// </summary>
    [TestClass]
    public class SysLogTest
    {
        static string s_directory;
        static string s_logFile;

        [ClassInitialize]
        public static void ClassInitialize(TestContext context)
        {
            s_directory = Path.Combine(Path.GetTempPath(), "syslogtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(s_directory);
            s_logFile = Path.Combine(s_directory, "syslog.txt");
            string meta = Path.Combine(s_directory, "meta.xml");
            File.WriteAllText(meta, "<Meta><Common><Services><SysLog><SysLogServiceUri>" + new Uri(s_logFile) +
                "</SysLogServiceUri></SysLog></Services></Common></Meta>");
            ConfigurationManager.MetaServiceLocal = null;
            ConfigurationManager.MetaServiceUri = new Uri(meta);

            // If this assert fails, ClassInitialize fails and every test reports that cause,
            // instead of timing out in WaitForLog.
            Assert.IsTrue(SysLog.IsInitialized, "the SysLog dispatcher reads its target from the meta");
        }

        [ClassCleanup]
        public static void ClassCleanup()
        {
            SysLogBase.SetLogLevel(LogLevel.Error);
        }

        /// <summary>
        /// Polls up to 100 times at 100 ms, about ten seconds, and returns the whole file once it
        /// contains the text; a file that does not exist yet counts as empty. Assert.Fail throws,
        /// so the null return is never reached.
        /// </summary>
        static string WaitForLog(string text)
        {
            for (int i = 0; i < 100; i++)
            {
                string log = File.Exists(s_logFile) ? File.ReadAllText(s_logFile) : string.Empty;
                if (log.Contains(text))
                    return log;
                Thread.Sleep(100);
            }
            Assert.Fail("'" + text + "' was not written to " + s_logFile);
            return null;
        }

        [TestMethod]
        public void ReportedItemsAreWrittenToTheFile()
        {
            SysLogBase.SetLogLevel(LogLevel.Error);

            // ReportError returns the item's id. The written line is tab-separated: source, level,
            // message.
            string id = new SysLog("SysLogTest", "test").ReportError("disk is full");

            Assert.IsFalse(string.IsNullOrEmpty(id));
            StringAssert.Contains(WaitForLog("disk is full"), "SysLogTest\tError\tdisk is full");
        }

        [TestMethod]
        public void ReportsWithASubDomainAreFiledUnderIt()
        {
            var subDomains = new List<string>();
            // The event is static, so the handler keeps only its own source's items. It is removed
            // in finally so it never outlives the test.
            SysLogBase.PreCreateLogItemDelegate2 handler = (sender, args) => { if (args.Source == "SysLogSubDomainTest") subDomains.Add(args.SubDomain); };
            SysLogBase.PreCreateLogItem2 += handler;
            try
            {
                var log = new SysLog("SysLogSubDomainTest", "test");
                log.ReportNotice("noticed", "billing", "content");
                log.ReportInformation("informed", "payroll", "content");
            }
            finally
            {
                SysLogBase.PreCreateLogItem2 -= handler;
            }

            CollectionAssert.AreEqual(new[] { "billing", "payroll" }, subDomains);
        }

        [TestMethod]
        public void ItemsAboveTheLogLevelAreDropped()
        {
            SysLogBase.SetLogLevel(LogLevel.Warning);
            var log = new SysLog("SysLogTest", "test");

            // With the level at Warning, an Information report is dropped and returns an empty
            // string instead of an id.
            Assert.AreEqual(string.Empty, log.ReportInformation("just information"));
            log.Report(LogLevel.Warn, "a warning", null);

            // Reading the file only once the later warning has appeared shows the information item
            // was left out, not just still pending.
            Assert.IsFalse(WaitForLog("a warning").Contains("just information"));
            Assert.IsTrue(SysLogBase.IsActive(LogLevel.Warning));
            Assert.IsFalse(SysLogBase.IsActive(LogLevel.Debug));
        }

        [TestMethod]
        public void ExceptionsAreWrittenAsContent()
        {
            SysLogBase.SetLogLevel(LogLevel.Debug);

            new SysLog("SysLogTest", "test").Report(LogLevel.Critical, "call failed", new InvalidOperationException("no route"));

            string log = WaitForLog("call failed");
            // The exception message follows the content marker after a blank line.
            StringAssert.Contains(log, "[BEGIN-CONTENT]" + Environment.NewLine + Environment.NewLine + "no route");
        }

        [TestMethod]
        public void InformationKeysAreUniqueAndPasswordsAreLeftOut()
        {
            var log = new SysLog("SysLogTest", "test");
            log.AddInformation("User", "anna");
            log.AddInformation("DbPassword", "secret");

            Assert.ThrowsExactly<ArgumentException>(() => log.AddInformation("User", "bert"));
            // A repeated key throws ArgumentException, and the DbPassword entry is not kept in
            // InfoList.
            Assert.IsFalse(log.InfoList.Exists(i => i.Key == "DbPassword"));
        }
    }
}

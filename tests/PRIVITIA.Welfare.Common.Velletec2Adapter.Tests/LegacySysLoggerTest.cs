/*
 * ClassInitialize writes one meta file for the whole class and points the static
 * ConfigurationManager at it, so every test logs into the same file. Initialize restores the
 * static log level to Debug before each test, since one test lowers it. A written entry can appear
 * in the file after the logging call has returned, so WaitForLog polls for it. The context tests
 * subscribe to the static LogItemCreated2 event to capture an item's key/value context, and
 * unsubscribe in finally so later tests are not affected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Velletec2Adapter.Logging;
using Velletec.SysLog.Client.Abstractions;
using LogLevel = PRIVITIA.Welfare.Common.SysLogAgent.LogLevel;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Tests
{
    /// <summary>
    /// Velletec loggers of the adapter write through 001's SysLog, here pointed at a file
    /// (Common.Services.SysLog.SysLogServiceUri = file://... in the meta).
    /// </summary>
    [TestClass]
    public class LegacySysLoggerTest
    {
        /// <summary>
        /// Set once by ClassInitialize and shared by every test of the class.
        /// </summary>
        static string s_directory;
        static string s_logFile;

        [ClassInitialize]
        public static void ClassInitialize(TestContext context)
        {
            s_directory = Path.Combine(Path.GetTempPath(), "adaptertest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(s_directory);
            s_logFile = Path.Combine(s_directory, "syslog.txt");
            string meta = Path.Combine(s_directory, "meta.xml");
            File.WriteAllText(meta, "<Meta><Common><Services><SysLog><SysLogServiceUri>" + new Uri(s_logFile) +
                "</SysLogServiceUri></SysLog></Services></Common></Meta>");
            ConfigurationManager.MetaServiceLocal = null;
            ConfigurationManager.MetaServiceUri = new Uri(meta);
        }

        /// <summary>
        /// The level is static and IsEnabledFollowsTheSysLogLevel sets Warning, so without this a
        /// later test's Information or Debug entries could be dropped.
        /// </summary>
        [TestInitialize]
        public void Initialize() => SysLogBase.SetLogLevel(LogLevel.Debug);

        static string WaitForLog(string text)
        {
            // Up to 100 tries 100 ms apart, about 10 seconds, each rereading the whole file; a
            // file not yet created counts as empty. Assert.Fail throws, so the return after it is
            // never reached.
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
        public void ALoggerOfTheFactoryWritesThroughSysLog()
        {
            ISysLogger logger = new LegacySysLoggerFactory().CreateLogger("AdapterTest", "*");

            string id = logger.LogError("disk is full");

            Assert.IsFalse(string.IsNullOrEmpty(id));
            // The file line carries the logger name, the level and the message, separated by tabs.
            StringAssert.Contains(WaitForLog("disk is full"), "AdapterTest\tError\tdisk is full");
        }

        [TestMethod]
        public void ContextOfTheBuilderAndOfTheCallGoesWithTheItem()
        {
            string[] context = null;
            // The handler filters on the message so that items from other logging do not overwrite
            // the captured context.
            SysLogBase.LogItemCreatedDelegate2 created = (sender, args) =>
            {
                if (args.SysLogItem.Message == "order failed")
                    context = args.SysLogItem.SysLogItemContext.Select(i => i.Key + "=" + i.Value).ToArray();
            };
            SysLogBase.LogItemCreated2 += created;
            try
            {
                ISysLogger logger = new LegacySysLoggerFactory().CreateLoggerBuilder(null, "AdapterTest", "*").AddContext("User", "anna").Build();

                // The builder's context (User) and the call's context (Order) must both reach the
                // created item, and the exception's message must reach the file.
                logger.LogCritical("order failed", new InvalidOperationException("no stock"),
                    new[] { new KeyValuePair<string, string>("Order", "42") });
            }
            finally
            {
                SysLogBase.LogItemCreated2 -= created;
            }

            // IsSubsetOf lets the item carry further context entries besides these two.
            CollectionAssert.IsSubsetOf(new[] { "User=anna", "Order=42" }, context);
            StringAssert.Contains(WaitForLog("order failed"), "no stock");
        }

        [TestMethod]
        public void ALoggerBuiltUponAnotherKeepsItsContext()
        {
            string[] context = null;
            SysLogBase.LogItemCreatedDelegate2 created = (sender, args) =>
            {
                if (args.SysLogItem.Message == "step failed")
                    context = args.SysLogItem.SysLogItemContext.Select(i => i.Key + "=" + i.Value).ToArray();
            };
            SysLogBase.LogItemCreated2 += created;
            try
            {
                ISysLogger logger = new LegacySysLoggerFactory().CreateLoggerBuilder(null, "AdapterTest", "*").AddContext("User", "anna").Build();

                // BuildUpon starts a new builder from a built logger, so the result keeps
                // User=anna and adds Step=2.
                logger.BuildUpon().AddContext("Step", "2").Build().LogError("step failed");
            }
            finally
            {
                SysLogBase.LogItemCreated2 -= created;
            }

            CollectionAssert.IsSubsetOf(new[] { "User=anna", "Step=2" }, context);
        }

        [TestMethod]
        public void IsEnabledFollowsTheSysLogLevel()
        {
            // At Warning, Error and Warn are enabled and Debug is not.
            SysLogBase.SetLogLevel(LogLevel.Warning);
            ISysLogger logger = new LegacySysLogger("AdapterTest", "*");

            Assert.IsTrue(logger.IsEnabled(SysLogLevel.Error));
            Assert.IsTrue(logger.IsEnabled(SysLogLevel.Warn));
            Assert.IsFalse(logger.IsEnabled(SysLogLevel.Debug));
            // A call below the level writes nothing and returns an empty id, unlike LogError in
            // the first test, which returns a non-empty one.
            Assert.AreEqual(string.Empty, logger.LogInformation("not written"));
        }
    }
}

/*
 * Checks which entries a Log writes at each configured level. Write opens a log in a fresh temp
 * folder, writes one Information entry and one Debug entry, reads the file back and deletes the
 * folder.
 */
using System;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Tests
{
    [TestClass]
    public class LogTest
    {
        private static string Write(LogEventType level)
        {
            // The folder is unique to each call, so the text read back holds only these two
            // entries.
            var log = new Log.Log(level, Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N")), "id");
            log.TraceMsg(LogEventType.Information, "information");
            log.TraceMsg(LogEventType.Debug, "detail");
            string text = File.ReadAllText(log.LogPath);
            Directory.Delete(Path.GetDirectoryName(log.LogPath), true);
            return text;
        }

        [TestMethod]
        public void TheLevelsTheControlCenterOpensItsLogsAtWriteEveryEntry()
        {
            // At Debug and at All, both the Information entry and the Debug entry reach the file;
            // the level name is the failure message.
            foreach (var level in new[] { LogEventType.Debug, LogEventType.All })
            {
                string text = Write(level);
                StringAssert.Contains(text, "information", level.ToString());
                StringAssert.Contains(text, "detail", level.ToString());
            }

            string verbose = Write(LogEventType.Verbose);
            StringAssert.Contains(verbose, "information");
            // At Verbose the Debug entry is filtered out while the Information entry is kept.
            Assert.IsFalse(verbose.Contains("detail"));
        }
    }
}

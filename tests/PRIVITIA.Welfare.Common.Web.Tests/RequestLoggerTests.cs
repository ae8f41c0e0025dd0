/*
 * Opens the RequestLogger singleton on a fresh temporary folder, logs one entry and reads the last
 * line of the single file written there. The line must start with the signature timestamp 15:30:05
 * in 24-hour form, not with the entry's creation time.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.Common.Web.Tests
{
    [TestClass]
    public class RequestLoggerTests
    {
        [TestMethod]
        public void AnAfternoonSignatureTimestampIsLoggedAsItsTime()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                RequestLogger.Instance.Open(folder, false, "test");
                // Created is the current time, so only the signature timestamp can produce the
                // expected 2024 date in the line.
                RequestLogger.Instance.LogEntry(new RequestLogger.Entry
                {
                    Created = DateTime.UtcNow,
                    PrivitiaWsbChannelSignatureTimestamp = "20240314153005",
                    HttpMethod = "GET",
                    RawUrl = "/a"
                });
                RequestLogger.Instance.Close();

                var line = File.ReadAllLines(Directory.GetFiles(folder).Single()).Last();
                StringAssert.StartsWith(line, "2024-03-14 15:30:05 ");
            }
            finally
            {
                // Closed again here so that a failing assertion still releases the shared Instance
                // before the folder is deleted.
                RequestLogger.Instance.Close();
                Directory.Delete(folder, true);
            }
        }
    }
}

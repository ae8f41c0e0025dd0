/*
 * Checks ActivityLogHandler.Export against a mocked ISqlConnectionManager backed by a list of
 * rows. The mock tracks the open or closed state and filters rows by the LogTime bounds it parses
 * out of the SQL text. It also removes rows on deletes, so the tests can see which months were
 * written to CSV files in a temporary folder and which rows remain. The cases cover export with
 * and without deletion, LogTime returned as DateTime, and a closed connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Interfaces;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Tests
{
    /// <summary>
    /// The activity log exporter over a test database source: an in-memory ActivityLogs table that
    /// answers the handler's "LogTime &lt; '...'" selects and deletes and its selects of one month by parameters.
    /// </summary>
    [TestClass]
    public class ActivityLogHandlerTest
    {
        private static Mock<ISqlConnectionManager> Database(List<Dictionary<string, object>> rows)
        {
            // Captured by the State, Open and Close setups, so Export sees the connection as open
            // only after Open has been called.
            var state = ConnectionState.Closed;
            // Builds a row predicate from the SQL text: the quoted value after "LogTime <" is the
            // upper bound, compared ordinally. That matches time order because the times are
            // zero-padded year-month-day strings. If the SQL has no such clause the limit is empty
            // and no row matches.
            Func<string, Func<Dictionary<string, object>, bool>> before = sql =>
            {
                var limit = Regex.Match(sql, @"LogTime < '([^']+)'").Groups[1].Value;
                return row => string.CompareOrdinal((string)row["LogTime"], limit) < 0;
            };
            var sqlConnection = new Mock<ISqlConnectionManager>();
            sqlConnection.Setup(c => c.State).Returns(() => state);
            sqlConnection.Setup(c => c.Open()).Returns(() => { state = ConnectionState.Open; return true; });
            sqlConnection.Setup(c => c.Close()).Returns(() => { state = ConnectionState.Closed; return true; });
            // Reads without parameters return the rows before the limit sorted by time, cut to the
            // first row when the SQL contains TOP 1.
            sqlConnection.Setup(c => c.ExecuteReader(It.IsAny<string>(), It.IsAny<int>()))
                .Returns((string sql, int timeout) => rows.Where(before(sql)).OrderBy(r => (string)r["LogTime"]).Take(sql.Contains("TOP 1") ? 1 : int.MaxValue).ToList());
            // Reads of one month look up the parameter names that follow "LogTime >=" and "LogTime
            // <" in the dictionary, giving a half-open range from the first bound up to but
            // excluding the second.
            sqlConnection.Setup(c => c.ExecuteReader(It.IsAny<string>(), It.IsAny<IDictionary<string, object>>(), It.IsAny<int>()))
                .Returns((string sql, IDictionary<string, object> parameters, int timeout) => rows
                    .Where(row => string.CompareOrdinal((string)row["LogTime"], (string)parameters[Regex.Match(sql, @"LogTime >= (@\w+)").Groups[1].Value]) >= 0)
                    .Where(row => string.CompareOrdinal((string)row["LogTime"], (string)parameters[Regex.Match(sql, @"LogTime < (@\w+)").Groups[1].Value]) < 0)
                    .OrderBy(r => (string)r["LogTime"]).ToList());
            // Deletes remove the rows before the parsed limit and return how many went, like an
            // affected-row count.
            sqlConnection.Setup(c => c.ExecuteNonQuery(It.IsAny<string>(), It.IsAny<int>()))
                .Returns((string sql, int timeout) => rows.RemoveAll(new Predicate<Dictionary<string, object>>(before(sql))));
            return sqlConnection;
        }

        private static Dictionary<string, object> Row(string time, string text) =>
            new Dictionary<string, object> { { "LogTime", time }, { "Text", text } };

        [TestMethod]
        public void ExportsEachMonthToItsFileAndDeletesIt()
        {
            // The first two rows fall in different months with an empty month between them; the
            // third lies after the exported month, so it is neither written nor deleted.
            var rows = new List<Dictionary<string, object>> { Row("2024-01-05 10:00:00", "login"), Row("2024-03-02 08:30:00", "logout"), Row("2024-05-01 00:00:00", "later") };
            var sqlConnection = Database(rows);
            sqlConnection.Object.Open();
            var dir = Path.Combine(Path.GetTempPath(), "activitylog-" + Guid.NewGuid().ToString("N"));
            try
            {
                // Arguments are the last month to export, the target folder and whether to delete;
                // rows from earlier months are exported too, and the return value is the number of
                // rows written.
                var count = new ActivityLogHandler(sqlConnection.Object, "ActivityLog", ";").Export("202403", dir, true);

                Assert.AreEqual(2, count);
                // Each line is the row's values joined by the separator passed to the constructor,
                // with a trailing separator; each file is named by year-month, then the log name,
                // then .csv.
                CollectionAssert.AreEqual(new[] { "2024-01-05 10:00:00;login;" }, File.ReadAllLines(Path.Combine(dir, "2024-01.ActivityLog.csv")));
                CollectionAssert.AreEqual(new[] { "2024-03-02 08:30:00;logout;" }, File.ReadAllLines(Path.Combine(dir, "2024-03.ActivityLog.csv")));
                Assert.IsFalse(File.Exists(Path.Combine(dir, "2024-02.ActivityLog.csv")), "no file for a month without items");
                Assert.AreEqual("later", rows.Single()["Text"], "the exported items are deleted, later ones stay");
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        [TestMethod]
        public void ExportsEachMonthOnlyToItsFile_WhenItemsAreKept()
        {
            var rows = new List<Dictionary<string, object>> { Row("2024-01-05 10:00:00", "login"), Row("2024-03-02 08:30:00", "logout") };
            var sqlConnection = Database(rows);
            sqlConnection.Object.Open();
            var dir = Path.Combine(Path.GetTempPath(), "activitylog-" + Guid.NewGuid().ToString("N"));
            try
            {
                var count = new ActivityLogHandler(sqlConnection.Object, "ActivityLog", ";").Export("202403", dir, false);

                Assert.AreEqual(2, count);
                CollectionAssert.AreEqual(new[] { "2024-01-05 10:00:00;login;" }, File.ReadAllLines(Path.Combine(dir, "2024-01.ActivityLog.csv")));
                CollectionAssert.AreEqual(new[] { "2024-03-02 08:30:00;logout;" }, File.ReadAllLines(Path.Combine(dir, "2024-03.ActivityLog.csv")));
                Assert.AreEqual(2, rows.Count, "nothing is deleted");
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        [TestMethod]
        public void ExportsLogTimesReadAsDateValues()
        {
            // the database returns the LogTime column as a date value
            var rows = new List<Dictionary<string, object>> { new Dictionary<string, object> { { "LogTime", new DateTime(2024, 1, 5, 10, 0, 0, 123) }, { "Text", "login" } } };
            // A plain mock that is always open and returns the same row for any read, because the
            // list-backed Database casts LogTime to string and could not hold a DateTime.
            var sqlConnection = new Mock<ISqlConnectionManager>();
            sqlConnection.Setup(c => c.State).Returns(ConnectionState.Open);
            sqlConnection.Setup(c => c.Open()).Returns(true);
            sqlConnection.Setup(c => c.Close()).Returns(true);
            sqlConnection.Setup(c => c.ExecuteReader(It.IsAny<string>(), It.IsAny<int>())).Returns(rows);
            sqlConnection.Setup(c => c.ExecuteReader(It.IsAny<string>(), It.IsAny<IDictionary<string, object>>(), It.IsAny<int>())).Returns(rows);
            var dir = Path.Combine(Path.GetTempPath(), "activitylog-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The single row is exported and filed under its own month.
                Assert.AreEqual(1, new ActivityLogHandler(sqlConnection.Object, "ActivityLog", ";").Export("202401", dir, false));
                Assert.IsTrue(File.Exists(Path.Combine(dir, "2024-01.ActivityLog.csv")));
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        [TestMethod]
        public void AClosedConnectionIsRefused()
        {
            // Database starts closed and Open is never called, so Export must refuse before
            // reading any rows.
            var sqlConnection = Database(new List<Dictionary<string, object>>());
            // ThrowsExactly requires the base Exception type itself, not a subclass.
            var exception = Assert.ThrowsExactly<Exception>(() => new ActivityLogHandler(sqlConnection.Object, "ActivityLog", ";").Export("202403", Path.GetTempPath(), false));
            Assert.AreEqual("sql connection is not open!", exception.Message);
        }
    }
}

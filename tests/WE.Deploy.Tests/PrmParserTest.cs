/*
 * Runs PrmParser and SqlScriptParser over a small package tree written to a temporary folder. Init
 * writes ki0finst.prm with conditions on the licence country and on the installation type, along
 * with the SQL files it names. It also builds a DatabaseInstallContext from the local repository
 * classes and a licence text, while PrmLog supplies the installation type the conditions test. The
 * first test checks which scripts the prm selects and the T-SQL they become; the second checks
 * that a failing line is reported with its file and line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Data.Configuration;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Parsers;

namespace WE.Deploy.Tests
{
    /// <summary>
    /// A classic package's prm file (here KI0's ki0finst.prm) read by PrmParser into the scripts it runs,
    /// each then turned by SqlScriptParser into the T-SQL it produces.
    /// </summary>
    [TestClass]
    public class PrmParserTest
    {
        // the script folders as they stand in the package (ScriptFileRepository looks them up on Windows paths)
        private class Scripts : IScriptFileRepository
        {
            public string RootPath { get; set; }
            /// <summary>
            /// Folder names only, such as ki0b and ki0c, as the prm refers to them.
            /// </summary>
            public IEnumerable<string> Directories => Directory.GetDirectories(RootPath).Select(Path.GetFileName);
            public string GetFilePath(string country, string directory, string fileName)
            {
                // The name is lower-cased so it finds the lower-case files written here, and
                // country is not used. A missing file throws ArgumentException, which the second
                // test expects as the inner exception.
                var path = Path.Combine(RootPath, directory, fileName.ToLower());
                return File.Exists(path) ? path : throw new ArgumentException("Cannot find file '" + fileName + "' in directory '" + directory + "'");
            }
            public IEnumerable<string> GetAllFiles(string country, string directory) => Directory.GetFiles(Path.Combine(RootPath, directory));
        }

        // no database settings: the schema falls back to dbo
        private class NoSettings : IDatabaseSettingsRepository
        {
            public string DatabaseIdentifier => "KI0";
            public bool Exists() => false;
            public DatabaseSettings GetDatabaseSettings() => null;
            public DatabaseConfiguration GetInstallationDatabaseConfiguration() => null;
            public DatabaseConfiguration GetApplicationDatabaseConfiguration() => null;
            public DatabaseSettings GenerateDatabaseSettingsForCreationOfDatabase(string source, string schema = null) => null;
            public void SetDatabaseSettings(DatabaseSettings databaseSettings) { }
            public void CreateMetaSchema() { }
        }

        private class PrmLog : IPrmLogRepository
        {
            public string CurrentVersion => "";
            /// <summary>
            /// Makes the prm's ":if LifecareVx" block true, so kirvx.sql is included.
            /// </summary>
            public IEnumerable<string> InstallationType => new[] { "LifecareVx" };
            public IEnumerable<string> CustomerType => new string[0];
            public void AddTask(string task, PrmLogFunction function) { }
            /// <summary>
            /// Each call returns a new empty set and AddTask keeps nothing, so no task counts as
            /// already done.
            /// </summary>
            public HashSet<string> GetTasks(PrmLogFunction function) => new HashSet<string>();
        }

        private string _root;
        private DatabaseInstallContext _context;

        [TestInitialize]
        public void Init()
        {
            _root = Path.Combine(Path.GetTempPath(), "we-deploy-prm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(_root, "ki0b"));
            Directory.CreateDirectory(Path.Combine(_root, "ki0c"));
            // Tracing the prm: kirtab is taken. LAND is fi in the licence, so kirfi is taken with
            // severity=i and kirse is skipped. LifecareVx holds, so kirvx.sql is taken, and
            // :sqlcmd switches to ki0c for kirview. :slut ends the file, so kirnever is never
            // read. Neither kirse nor kirnever has a file, so reaching either would throw.
            Write("ki0b/ki0finst.prm", "; new installation", "kirtab", ":if &LAND=fi", "kirfi severity=i", ":endif",
                ":if &LAND=se", "kirse", ":endif", ":if LifecareVx", "kirvx.sql", ":endif", ":sqlcmd ki0c\\kirview", ":slut", "kirnever");
            Write("ki0b/kirtab.sql", "REM tables", "CREATE TABLE &OWNER.KIRP0X (ID NUMBER(10), NAME VARCHAR2(40));");
            Write("ki0b/kirfi.sql", "UPDATE KIRP0X SET NAME = NVL(NAME, CHR(65));", "COMMIT;");
            Write("ki0b/kirvx.sql", "DROP INDEX KIRI1X", "GO");
            Write("ki0c/kirview.sql", "CREATE VIEW KIRV0X AS SELECT ID FROM KIRP0X", "GO");

            _context = new DatabaseInstallContext("KI0", new DeployContext(new ExecutionContext()), null, new NoSettings(),
                new Scripts { RootPath = _root }, null, null, Encoding.UTF8)
            {
                // The licence gives LAND=fi, which the prm's :if &LAND conditions read.
                License = new LicenseFile(new MemoryStream(Encoding.UTF8.GetBytes("[KUND]\r\nKundId=42\r\n[CCC]\r\nLAND=fi\r\n")), Encoding.UTF8)
            };
        }

        [TestCleanup]
        public void Cleanup()
        {
            Directory.Delete(_root, true);
        }

        private void Write(string path, params string[] lines)
        {
            File.WriteAllLines(Path.Combine(_root, path), lines);
        }

        [TestMethod]
        public void TurnsPrmIntoScriptsAndTSql()
        {
            // NewInstallationScript names the ki0finst.prm written in Init, since the expected
            // scripts below all come from that file.
            var scripts = new PrmParser(_context, new PrmLog()).Parse(_context.GetFilePath(_context.NewInstallationScript)).ToList();

            CollectionAssert.AreEqual(new[] { "ki0b/kirtab.sql", "ki0b/kirfi.sql", "ki0b/kirvx.sql", "ki0c/kirview.sql" },
                scripts.Select(s => s.ScriptPath.Substring(_root.Length + 1).Replace('\\', '/')).ToList());
            Assert.AreEqual("i", scripts[1].Parameters["severity"]);
            Assert.AreEqual(SqlScriptCommand.SeverityType.Abort, scripts[1].ErrorSeverity, "severity=i is ignored only for FTB and BOU");
            // The :sqlcmd line leaves the context's current directory at ki0c once parsing ends.
            Assert.AreEqual("ki0c", _context.CurrentDirectory);

            var sql = scripts.SelectMany(s => new SqlScriptParser(_context).Parse(s)).ToList();

            // Expected rewrites: &OWNER. becomes dbo. because there are no database settings;
            // NUMBER becomes DECIMAL, VARCHAR2 becomes VARCHAR, NVL becomes ISNULL and CHR becomes
            // CHAR. The DROP INDEX gains an ON clause, and the REM, COMMIT and GO lines produce no
            // statement.
            CollectionAssert.AreEqual(new[]
            {
                "CREATE TABLE dbo.KIRP0X (ID DECIMAL(10), NAME VARCHAR(40));",
                "UPDATE KIRP0X SET NAME = ISNULL(NAME, CHAR(65));",
                "DROP INDEX KIRI1X ON KIRP01X",
                "CREATE VIEW KIRV0X AS SELECT ID FROM KIRP0X"
            }, sql);
        }

        [TestMethod]
        public void BrokenLineIsReportedWithItsLine()
        {
            Write("ki0b/ki0finst.prm", "kirtab", "kirmissing");

            var error = Assert.ThrowsExactly<ParseException>(() => new PrmParser(_context, new PrmLog()).Parse(_context.GetFilePath("ki0finst.prm")));

            StringAssert.EndsWith(error.SourceFile, "ki0finst.prm");
            // Lines count from 1, so kirmissing on the second line is reported as 2.
            Assert.AreEqual(2, error.SourceLine);
            Assert.IsInstanceOfType<ArgumentException>(error.InnerException);
        }
    }
}

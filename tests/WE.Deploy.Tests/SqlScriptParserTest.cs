/*
 * Runs SqlScriptParser over short scripts through the Parse helper and compares the exact commands
 * it yields. The tests cover rewriting Oracle-style syntax into T-SQL, replacing &OWNER with the
 * context's schema, granting EXECUTE after procedures, and where statements are cut around
 * delimiters, quoted text and block comments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using WE.Deploy.Entities;
using WE.Deploy.Interfaces;
using WE.Deploy.Parsers;

namespace WE.Deploy.Tests
{
    [TestClass]
    public class SqlScriptParserTest
    {
        /// <summary>
        /// Minimal IDatabaseInstallContext whose defaults shape the expected output: DatabaseSchema
        /// "dbo" replaces &amp;OWNER, and the ANV role is the one granted EXECUTE in the procedure
        /// tests.
        /// </summary>
        private class InstallContext : IDatabaseInstallContext
        {
            public string PackageRootPath { get; set; }
            public ILicenseFile License { get; set; }
            public string NewInstallationScript { get; set; }
            public string DefaultScriptDirectory { get; set; }
            public string ProductVersionTable { get; set; }
            public string SubSystem { get; set; }
            public string CurrentDirectory { get; set; }
            public bool CreateV0Views { get; set; }
            public List<string> LasRoles { get; set; } = new List<string> { "LAS" };
            public List<string> AnvRoles { get; set; } = new List<string> { "ANV" };
            public string DatabaseSchema { get; set; } = "dbo";
            public Encoding StreamEncoding { get; set; } = Encoding.UTF8;
        }

        /// <summary>
        /// Each call builds a new parser and context, so tests share no state; ToList materialises
        /// the commands so CollectionAssert can compare them by position.
        /// </summary>
        private static List<string> Parse(params string[] lines)
        {
            return new SqlScriptParser(new InstallContext()).Parse(new SqlScriptCommand("script.sql"), lines).ToList();
        }

        [TestMethod]
        public void TurnsClassicScriptIntoTSql()
        {
            // The REM line and COMMIT yield no command, and GO ends the DROP INDEX even without a
            // delimiter. NUMBER becomes DECIMAL, VARCHAR2 becomes VARCHAR, NVL becomes ISNULL and
            // CHR becomes CHAR, and the DROP INDEX is expected to gain an ON clause naming the
            // table.
            var commands = Parse(
                "REM classic script",
                "CREATE TABLE &OWNER.KIRP0X (ID NUMBER(10), NAME VARCHAR2(40));",
                "UPDATE KIRP0X SET NAME = NVL(NAME, CHR(65));",
                "COMMIT;",
                "DROP INDEX KIRI1X",
                "GO");

            CollectionAssert.AreEqual(new[]
            {
                "CREATE TABLE dbo.KIRP0X (ID DECIMAL(10), NAME VARCHAR(40));",
                "UPDATE KIRP0X SET NAME = ISNULL(NAME, CHAR(65));",
                "DROP INDEX KIRI1X ON KIRP01X"
            }, commands);
        }

        [TestMethod]
        public void ProcedureStaysOneCommandAndIsGranted()
        {
            // The semicolon inside BEGIN...END must not split the procedure, so its lines are
            // rejoined with \n into one command, followed by a second command granting EXECUTE to
            // the ANV role.
            var commands = Parse(
                "CREATE PROCEDURE KIRPROC AS",
                "BEGIN",
                "  SELECT 1;",
                "END",
                "GO");

            Assert.AreEqual(2, commands.Count);
            // StartsWith rather than equality, so trailing text after END does not fail the test.
            StringAssert.StartsWith(commands[0], "CREATE PROCEDURE KIRPROC AS\nBEGIN\n  SELECT 1;\nEND");
            Assert.AreEqual("GRANT EXECUTE ON KIRPROC TO ANV", commands[1]);
        }

        [TestMethod]
        public void AlterTablePrimaryKeyIsRewritten()
        {
            // The parenthesised ADD (CONSTRAINT ...) becomes the unparenthesised form; the doubled
            // spaces and missing semicolon belong to the expected text, so this pins the exact
            // rewrite.
            var commands = Parse("ALTER TABLE KIRP0X ADD (CONSTRAINT KIRK0X PRIMARY KEY (ID));");

            Assert.AreEqual("ALTER TABLE KIRP0X  ADD CONSTRAINT  KIRK0X  PRIMARY KEY (ID)", commands.Single());
        }

        [TestMethod]
        public void LowerCaseAlterTablePrimaryKeyIsRewritten()
        {
            // Lower-case input gives the same upper-case output, so the match ignores case.
            var commands = Parse("alter table KIRP0X add (constraint KIRK0X primary key (ID));");

            Assert.AreEqual("ALTER TABLE KIRP0X  ADD CONSTRAINT  KIRK0X  PRIMARY KEY (ID)", commands.Single());
        }

        [TestMethod]
        public void CreateOrAlterProcedureIsGranted()
        {
            // The OR ALTER form must still be recognised as a procedure; only the final grant is
            // checked.
            var commands = Parse("CREATE OR ALTER PROCEDURE KIRPROC AS", "BEGIN", "  SELECT 1;", "END", "GO");

            Assert.AreEqual("GRANT EXECUTE ON KIRPROC TO ANV", commands.Last());
        }

        [TestMethod]
        public void EachParserUsesTheSchemaOfItsOwnContext()
        {
            var first = new SqlScriptParser(new InstallContext { DatabaseSchema = "A" });
            // A second parser with schema B is built after the first; if the schema were held in
            // shared state, the first parser would emit B.KIRP0X instead of A.KIRP0X.
            new SqlScriptParser(new InstallContext { DatabaseSchema = "B" });

            var commands = first.Parse(new SqlScriptCommand("script.sql"), new[] { "DELETE FROM &OWNER.KIRP0X;" });

            Assert.AreEqual("DELETE FROM A.KIRP0X;", commands.Single());
        }

        [TestMethod]
        public void StatementsAreCutAtTheDelimiterOutsideBlockComments()
        {
            var commands = Parse(
                "UPDATE KIRP0X SET ID = 1; \t",
                "INSERT INTO KIRP0X VALUES ('a",
                "  b');",
                "/* first;",
                "BEGIN",
                "*/",
                "DELETE FROM KIRP0X;",
                "/* note */ DELETE FROM KIRP0Y;",
                "DROP INDEX KIRI1X;");

            CollectionAssert.AreEqual(new[]
            {
                "UPDATE KIRP0X SET ID = 1;",
                "INSERT INTO KIRP0X VALUES ('a\n  b');",
                "/* first;\nBEGIN\n*/\nDELETE FROM KIRP0X;",
                "/* note */ DELETE FROM KIRP0Y;",
                "DROP INDEX KIRI1X ON KIRP01X"
            }, commands);
        }
    }
}

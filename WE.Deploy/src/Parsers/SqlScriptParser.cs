/*
 * Splits a SQL script into separate commands and rewrites each one toward SQL Server syntax. Parse
 * walks the lines with a ParsingState that tracks comment blocks, procedures and BEGIN/END nesting
 * to decide where a command ends. Each finished command passes through the AddCommand overloads,
 * which append grant statements and, when Context.CreateV0Views is set, drop-and-create view
 * statements. After the last line every collected command goes through Transform for text
 * substitutions and reshaping of some index, constraint and ALTER TABLE commands. The static
 * _currentScript is shared by all instances and only names the script in ParserLog messages.
 */
namespace WE.Deploy.Parsers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using PRIVITIA.Welfare.Common;
    using WE.Deploy.Entities;
    using WE.Deploy.Interfaces;

    public class SqlScriptParser
    {

        public IDatabaseInstallContext Context { get; }

        public SqlScriptParser(IDatabaseInstallContext context)
        {
            this.Context = context;
        }

        /// <summary>
        /// Set only by the file-based Parse; when Parse is called with lines directly, log messages
        /// name whichever script was parsed last in any instance.
        /// </summary>
        private static string _currentScript;

        public IEnumerable<string> Parse(SqlScriptCommand scriptCommand)
        {
            _currentScript = scriptCommand.ScriptPath;
            var lines = System.IO.File.ReadAllLines(scriptCommand.ScriptPath, Context.StreamEncoding);

            return this.Parse(scriptCommand, lines);
        }

        public IEnumerable<string> Parse(SqlScriptCommand scriptCommand, IEnumerable<string> lines)
        {
            var commands = new List<string>();
            var buffer = new StringBuilder();
            // The key must equal "/PLSQL" exactly, case included; it switches the delimiter from
            // ";" to "/;".
            var delimeter = scriptCommand.Parameters.Any(p => p.Key.Equals("/PLSQL")) ? "/;" : ";";
            var state = new ParsingState();
            try
            {
                foreach (var line in lines)
                {
                    // Counted first so a ParseException reports the 1-based number of the line
                    // being handled.
                    state.LineNumber++;

                    // Only spaces and tabs are trimmed; the untrimmed line is what goes into the
                    // buffer.
                    string trimmedLine = line.Trim(new char[] { '\t', ' ' });
                    // rem... rows should not be included
                    if (SkipLine(state, trimmedLine))
                    {
                        continue;
                    }
                    else
                    {
                        if (state.InCommentBlock)
                        {
                            buffer.AppendLine(line);
                            continue;
                        }
                        // The procedure starts its own command. Flushing must come before setting
                        // InProcedure, because AddCommand resets the state.
                        if (trimmedLine.StartsWith("CREATE PROCEDURE", StringComparison.CurrentCultureIgnoreCase) ||
                                trimmedLine.StartsWith("CREATE OR ALTER PROCEDURE", StringComparison.CurrentCultureIgnoreCase) ||
                                trimmedLine.StartsWith("ALTER PROCEDURE", StringComparison.CurrentCultureIgnoreCase))
                        {
                            AddCommand(commands, buffer, state);
                            state.InProcedure = true;
                        }
                        // A DROP PROCEDURE inside a procedure closes the procedure command; the
                        // DROP line itself continues into the checks below.
                        if (state.InProcedure && trimmedLine.StartsWith("DROP PROCEDURE", StringComparison.CurrentCultureIgnoreCase))
                        {
                            AddCommand(commands, buffer, state);
                            state.InProcedure = false;
                        }

                        // Only a line that is exactly BEGIN counts, so "BEGIN TRAN" does not
                        // change nesting.
                        if (trimmedLine.Equals("BEGIN", StringComparison.InvariantCultureIgnoreCase))
                        {
                            state.SplitOnDelimeter = false;
                            ++state.BeginCounter;
                        }
                        if (trimmedLine.Equals("END", StringComparison.InvariantCultureIgnoreCase) ||
                            trimmedLine.Equals("END;", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Never drops below zero. Example with ";": BEGIN, "x := 1;", END;
                            // keeps the middle line unsplit, then END; brings the counter to 0,
                            // re-enables splitting and ends the command in the branch below.
                            if (state.BeginCounter > 0)
                            {
                                --state.BeginCounter;
                            }
                            if (state.BeginCounter == 0)
                            {
                                // Inside a procedure splitting stays off, so the procedure runs
                                // until GO, a delimiter line, DROP PROCEDURE or another procedure
                                // header.
                                state.SplitOnDelimeter = !state.InProcedure;
                            }
                        }

                        // The GO or delimiter line itself is not kept; inside an open BEGIN it
                        // throws, and the catch wraps that into a ParseException.
                        if (trimmedLine.Equals("GO", StringComparison.InvariantCultureIgnoreCase) ||
                            trimmedLine == delimeter)
                        {
                            if (state.BeginCounter > 0)
                            {
                                throw new Exception("Can't split command within BEGIN-END.");
                            }
                            AddCommand(commands, buffer, state);
                        }
                        else if (state.SplitOnDelimeter && !state.InProcedure && trimmedLine.EndsWith(delimeter))
                        {
                            // Cuts the untrimmed line at its last delimiter and writes ";"
                            // instead: with "/;", "DELETE FROM T/;" becomes "DELETE FROM T;".
                            buffer.AppendLine(line.Substring(0, line.LastIndexOf(delimeter, StringComparison.Ordinal)) + ";");
                            AddCommand(commands, buffer, state);
                        }
                        else
                        {
                            buffer.AppendLine(line);
                        }
                    }
                }
                // The last command needs no delimiter.
                if (buffer.Length > 0)
                {
                    AddCommand(commands, buffer);
                }
                // Transform builds a list at once, so its errors are raised inside the try and
                // wrapped too.
                return this.Transform(commands);
            }
            catch (Exception ex)
            {
                // The path always comes from scriptCommand; errors from Transform report the last
                // line number.
                throw new ParseException("Failed to parse file.",
                    scriptCommand.ScriptPath, state.LineNumber, ex);
            }
        }

        /// <summary>
        /// LineNumber survives Reset so numbering runs on across commands; the other fields return
        /// to their start values.
        /// </summary>
        private class ParsingState
        {
            public int LineNumber;
            public bool InCommentBlock;
            public bool InProcedure;
            public int BeginCounter;
            public bool SplitOnDelimeter = true;
            public ParsingState()
            {
                this.BeginCounter = 0;
            }

            internal void Reset()
            {
                this.InProcedure = false;
                this.BeginCounter = 0;
                this.SplitOnDelimeter = true;
                this.InCommentBlock = false;
            }
        }

        /// <summary>
        /// Does nothing, not even a reset, when the buffer is empty.
        /// </summary>
        private void AddCommand(List<string> commands, StringBuilder buffer, ParsingState state)
        {
            if (buffer.Length > 0)
            {
                AddCommand(commands, buffer);
                buffer.Clear();
                state.Reset();
            }
        }

        private void AddCommand(List<string> commands, StringBuilder buffer)
        {
            // Whitespace-only buffers, such as blank lines before a GO, yield no command.
            string command = buffer.ToString().Trim();
            if (!string.IsNullOrWhiteSpace(command))
            {
                AddCommand(commands, command);
                if (Context.CreateV0Views)
                {
                    AddView(commands, command);
                }
            }
        }

        /// <summary>
        /// Each command added here, generated view statements included, is followed at once by its
        /// grants.
        /// </summary>
        private void AddCommand(List<string> commands, string command)
        {
            commands.Add(command);
            AddGrantCommand(commands, command);
        }

        private void AddView(List<string> commands, string command)
        {
            // Works on an upper-cased copy, so generated names are upper case.
            command = command.ToUpper();

            // Don't drop and create a view for version tables
            string regEx = "SET[' ','\\t']+\\(SYSTEM_VERSIONING[' ','\\t']+=[' ','\\t']+OFF\\)";
            if (Regex.IsMatch(command, regEx))
                return;

            // Matches CREATE or ALTER commands whose table name has P as fourth character; the
            // IsMatch test runs without Singleline, so keyword and name must share a line. "CREATE
            // TABLE ABCP001 (" adds "DROP VIEW ABCV001" and "CREATE VIEW ABCV001 AS SELECT * FROM
            // ABCP001", which then gets its own grants.
            regEx = "(CREATE|ALTER).*TABLE[' ',\\t']+([A-Z0-9]{3}[pP][A-Z0-9]+)[' ','(','\\r','\\n'].*";
            // Get the table name without schema, if contained.
            if (Regex.IsMatch(command, regEx))
            {
                var m = Regex.Matches(command, regEx, RegexOptions.Singleline);
                var tableName = m[0].Groups[2].Value;
                // Replace fourth character in table name with a V to create view name
                var viewName = tableName.Substring(0, 3) + "V" + tableName.Substring(4, tableName.Length - 4);

                string dropCommand = "DROP VIEW " + viewName;
                string createCommand = "CREATE VIEW " + viewName + " AS SELECT * FROM " + tableName;

                AddCommand(commands, dropCommand);
                AddCommand(commands, createCommand);
            }
        }

        private void AddGrantCommand(List<string> commands, string command)
        {
            // Only the first matching kind (view, procedure, function) gets grants, since each
            // branch returns.
            command = command.ToUpper();
            // A view whose name has V as fourth character gets GRANT ALL for each AnvRoles entry
            // and GRANT SELECT for each LasRoles entry.
            string regEx = "CREATE.*VIEW[' ',\\t']+([A-Z0-9]{3}[vV][A-Z0-9]+)[' ','(','\\r','\\n'].*";
            if (Regex.IsMatch(command, regEx))
            {
                var m = Regex.Matches(command, regEx, RegexOptions.Singleline);
                var viewName = m[0].Groups[1].Value;

                commands.AddRange(Context.AnvRoles.Select(role => "GRANT ALL ON " + viewName + " TO " + role));
                commands.AddRange(Context.LasRoles.Select(role => "GRANT SELECT ON " + viewName + " TO " + role));
                return;
            }
            // Covers CREATE and CREATE OR ALTER but not ALTER PROCEDURE; the name may hold only
            // letters, digits and underscores, so a schema-qualified name gets no grant.
            regEx = "CREATE[' ',\\t']+(?:OR[' ',\\t']+ALTER[' ',\\t']+)?PROCEDURE[' ',\\t']+([A-Z0-9_]+)[' ',\\t','\\r','\\n']+.*";
            if (Regex.IsMatch(command, regEx))
            {
                var m = Regex.Matches(command, regEx, RegexOptions.Singleline);
                var procName = m[0].Groups[1].Value;

                commands.AddRange(Context.AnvRoles.Select(role => "GRANT EXECUTE ON " + procName + " TO " + role));
                return;
            }
            regEx = "CREATE[' ',\\t']+FUNCTION[' ',\\t']+([A-Z0-9_]+)[' ',\\t','\\r','\\n']+.*";
            if (Regex.IsMatch(command, regEx))
            {
                var m = Regex.Matches(command, regEx, RegexOptions.Singleline);
                var funcName = m[0].Groups[1].Value;

                commands.AddRange(Context.AnvRoles.Select(role => "GRANT ALL ON " + funcName + " TO " + role));
                return;
            }
        }

        /// <summary>
        /// True only for lines to drop; comment tracking is a side effect, and comment lines
        /// themselves are kept.
        /// </summary>
        private static bool SkipLine(ParsingState state, string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                return false;
            }
            if (state.InCommentBlock)
            {
                if (line.Contains(@"*/"))
                {
                    state.InCommentBlock = false;
                }
                return false;
            }
            if (line.StartsWith(@"/*"))
            {
                state.InCommentBlock = !line.Contains(@"*/");
                return false;
            }

            line = line.ToUpper();

            // REM alone or with one more character, or REM followed by a space, * or --, is
            // dropped; "REMARKS" is kept.
            if ((line.StartsWith("REM", StringComparison.InvariantCultureIgnoreCase) && line.Length < 5)
                || line.StartsWith("REM ", StringComparison.InvariantCultureIgnoreCase) || line.StartsWith("REM*", StringComparison.InvariantCultureIgnoreCase)
                || line.StartsWith("REM--", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            // Outside procedures any line beginning with COMMIT is dropped; inside one it is kept.
            if (!state.InProcedure
                && line.StartsWith("COMMIT", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }

        private IEnumerable<string> Transform(IEnumerable<string> commands)
        {
            return commands.Select(this.Transform).ToList();
        }

        private string Transform(string command)
        {
            // Line endings become LF and tabs become spaces first, so later patterns only have to
            // allow for spaces.
            command = command.Replace("\r\n", "\n");
            command = command.Replace('\t', ' ');
            // These two are case-sensitive; the regex replacements below ignore case but need a
            // leading space: " number (10)" becomes " DECIMAL(10)".
            command = command.Replace("NVL(", "ISNULL(");
            command = command.Replace("CHR(", "CHAR(");
            command = Regex.Replace(command, " SUBSTR[' ']*\\(", " SUBSTRING(", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            command = Regex.Replace(command, " NUMBER[' ']*\\(", " DECIMAL(", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            command = Regex.Replace(command, " VARCHAR2[' ']*\\(", " VARCHAR(", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // &OWNER.WEMFTS -> #{DbSchema}.WEMFTS
            command = command.Replace("&OWNER.", Context.DatabaseSchema + ".");
            // REUSE STORAGE is not supported by MSSQL and should be removed.
            command = command.Replace("REUSE STORAGE", string.Empty);

            // The index and ALTER TABLE branches return at once, so those commands skip constraint
            // naming and the '%%%' replacement.
            if (command.ToUpper().StartsWith("DROP INDEX "))
            {
                return FixDropIndex(command);
            }
            // This code fixes older code that has never worked.

            // CREATE CLUSTERIAND INDEX...
            if (Regex.IsMatch(command, "CREATE[\\t ]+INDEX ", RegexOptions.IgnoreCase)
                // CREATE CLUSTERIAND UNIQUE INDEX...
                || Regex.IsMatch(command, "CREATE[\\t ]+[A-Za-z]+[\\t ]+INDEX ", RegexOptions.IgnoreCase))
            {
                return FixCreateIndex(command);
            }

            // ALTER table AAA ADD (CONSTRAINT AAA PRIMARY KEY ...)
            if (command.ToUpper().Contains("ALTER TABLE "))
            {
                return FixAlterTableCommand(command);
            }

            // Add fix first to remove dublicates due to large commands:
            const string pattern = "CREATE[' ','\t']+TABLE[' ','\t']+[A-Z0-9_]+[' ','\t','\\n','(']+.*DEFAULT[' ','\t']+";
            if (Regex.IsMatch(command.ToUpper(), pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                command = AddConstraintNameInCommand(command);
            }

            // The check needs the quoted '%%%', but every %%% in the command is then replaced.
            if (command.Contains("'%%%'"))
                command = command.Replace("%%%", this.Context.License.StrippedCustomerId);

            return command;
        }

        /// <summary>
        /// The prefix is the table name with its fourth character set to D plus "_", e.g. ABCP001
        /// gives ABCD001_. Only the text between the first "(" and the last ")" is rewritten column
        /// by column.
        /// </summary>
        private static string AddConstraintNameInCommand(string command)
        {
            var pattern = "CREATE[' ','\t']+TABLE[' ','\t']+([A-Z0-9_]+)[' ','\t','\r','\n','(']+";
            // Get the table name
            var m = Regex.Matches(command, pattern,
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // Get the char array of the table name
            char[] constraintChars = m[0].Groups[1].ToString().ToCharArray();
            // Replace the 4th character with a D
            constraintChars[3] = 'D';

            // Add the _ to the char array
            var constraintPrefix = new string(constraintChars) + "_";

            // Get the index of first (
            int firstIndex = command.IndexOf("(", StringComparison.InvariantCulture);
            // Get the index of last )
            var lastIndex = command.LastIndexOf(")", StringComparison.InvariantCulture);
            // Take the part between the first ( and the last )
            var endString = command.Substring(firstIndex + 1, lastIndex - firstIndex - 1);
            // Rebuild the command string
            var fixedCommand = command.Substring(0, firstIndex + 1);
            // Splits on commas not followed by ")" before the next "(", keeping commas inside type
            // arguments: "A DECIMAL(10,2) DEFAULT 0, B INT" gives two parts.
            var splittedColumnCommands = Regex.Split(endString, "[,]+(?![^(]*\\))")
                .Select(c => AddConstraintNameInColumn(constraintPrefix, c));

            fixedCommand = fixedCommand + string.Join(",", splittedColumnCommands) + command.Substring(lastIndex);
            return fixedCommand;
        }

        /// <summary>
        /// Columns without " DEFAULT " in upper case with a space on each side are returned
        /// unchanged.
        /// </summary>
        private static string AddConstraintNameInColumn(string constraintPrefix, string column)
        {
            // Check to see if the command contains DEFAULT
            if (!column.Contains(" DEFAULT "))
                return column;

            // Check to see if the command contains constraint
            if (column.Contains(" CONSTRAINT "))
            {
                // Take the CONSTRAINT name into a seperate string
                var m = Regex.Matches(column,
                    "CONSTRAINT .\\w+",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // The match is "CONSTRAINT", a space, one more character and the word characters
                // after it; it is reinserted with a leading space directly before " DEFAULT ".
                var matchConstraintName = m[0].Groups[0].ToString();

                // Remove the constraint name from the column string
                var removedconstraintColumn = StringUtil.Remove(column, matchConstraintName);

                var constraintIndex = removedconstraintColumn.IndexOf(" DEFAULT ");

                // Add the constraint at the correct place again
                return removedconstraintColumn.Insert(constraintIndex, " " + matchConstraintName);
            }
            else
            {
                // Make sure constraintPrefix is not too long
                if (constraintPrefix.Length > 21)
                {
                    // Caps the prefix at 21 characters: a 25-character prefix keeps its first 20
                    // plus a new "_".
                    constraintPrefix = constraintPrefix.Substring(0, 20) + "_";
                }

                // Get column name
                var m = Regex.Matches(column,
                    "[' ','\t','\r','\n']*([A-Z0-9_]+)[' ','\t']+",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // The column name is the first run of letters, digits or underscores followed by a
                // space or tab.
                var columnName = m[0].Groups[1].ToString();

                // Only the first " DEFAULT " is replaced: " AMOUNT INT DEFAULT 0" with prefix
                // ABCD001_ becomes " AMOUNT INT CONSTRAINT ABCD001_AMOUNT DEFAULT 0".
                var regEx = new Regex(" DEFAULT ");
                // Replace it with the constraint name
                return regEx.Replace(column, " CONSTRAINT " + constraintPrefix + columnName + " DEFAULT ", 1);
            }
        }

        private static string FixCreateIndex(string command)
        {
            // Any command containing CLUSTERED, which includes NONCLUSTERED, is left alone.
            if (command.ToUpper().Contains("CLUSTERED"))
            {
                return command;
            }
            else if (Regex.IsMatch(command, "(.*CREATE .*)(INDEX [A-Z0-9]{3}C.*)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // When the index name has C as fourth character, CLUSTERED goes before INDEX:
                // "CREATE UNIQUE INDEX ABCC01 ON T (X)" becomes "CREATE UNIQUE CLUSTERED INDEX
                // ABCC01 ON T (X)".
                var m = Regex.Matches(command, "(.*CREATE .*)(INDEX [A-Z0-9]{3}C.*)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                command = string.Format("{0}CLUSTERED {1}", m[0].Groups[1], m[0].Groups[2]);

                ParserLog.AddMessage("FixCreateIndex on " + _currentScript);
            }

            return command;
        }

        private static string FixAlterTableCommand(string command)
        {
            // Matches an ADD with a parenthesised PRIMARY KEY constraint; other ALTER TABLE
            // commands come back unchanged.
            var regEx = "ALTER TABLE(.*)ADD.*\\(" +
                        ".*CONSTRAINT(.*)PRIMARY KEY.*\\((.*)\\).*\\)" +
                        ".*";
            if (!Regex.IsMatch(command, regEx, RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                return command;
            }
            var m = Regex.Matches(command, regEx, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (m.Count != 1)
            {
                return command;
            }
            var match = m[0];
            // Drops the outer parentheses and any text after them; captured groups keep their
            // spaces, so "ALTER TABLE T ADD (CONSTRAINT PK PRIMARY KEY (A))" gives "ALTER TABLE T
            // ADD CONSTRAINT  PK  PRIMARY KEY (A)".
            command = "ALTER TABLE" + match.Groups[1].Value + " ADD CONSTRAINT " + match.Groups[2].Value + " PRIMARY KEY (" + match.Groups[3].Value + ")";

            ParserLog.AddMessage("FixAlterTableCommand on " + _currentScript);

            return command;
        }

        private static string FixDropIndex(string command)
        {
            // Trailing semicolons go first so the index name is a clean word.
            command = command.TrimEnd(';');
            var words = command.Split(new char[] { ' ' });

            // "DROP INDEX" alone is returned as is, and a fourth word ON means the table is
            // already named.
            if (words.Length < 3)
            {
                return command;
            }
            if (words.Length > 3 && words[3].Equals("ON", StringComparison.InvariantCultureIgnoreCase))
            {
                return command;
            }

            // The table name is the first three characters of the index name, then "P0", then the
            // index name from its fifth character: "DROP INDEX ABCI01" becomes "DROP INDEX ABCI01
            // ON ABCP001".
            var tableName = words[2].Substring(0, 3) + "P0" + words[2].Substring(4);
            command = command + " ON " + tableName;

            ParserLog.AddMessage("FixDropIndex on " + _currentScript);

            return command;
        }
    }
}

/*
 * Turns a prm file into an ordered list of SqlScriptCommand objects, one per script line or
 * :sqlcmd directive. Parse reads the file line by line: it skips blanks and ';' comments, obeys
 * ':' directives that change the current directory, gate later lines on conditions or stop early,
 * and resolves every remaining line to a script path through Context. Conditions are checked
 * against license, data-selection and repository values. Any failure is rethrown as ParseException
 * carrying the file name and the counted line.
 */
using PRIVITIA.Welfare.Common;
using WE.Deploy.DAL;
using WE.Deploy.Entities;

namespace WE.Deploy.Parsers;

/// <summary>
/// Parses and executes a :prm file
/// </summary>
public class PrmParser
{
    private IPrmLogRepository PrmLogRepository { get; }
    public DatabaseInstallContext Context { get; }
    
    /// <summary>
    /// Initializes a new instance of the <see cref="PrmParser" /> class.
    /// </summary>
    /// <param name="context"></param>
    public PrmParser(DatabaseInstallContext context, IPrmLogRepository prmLogRepository)
    {
        PrmLogRepository = prmLogRepository;
        Context = context;
    }

    /// <summary>
    /// Instantiates a new collection of sql command scripts
    /// from the parsed contents of a given prm file
    /// </summary>
    /// <param name="prmFile"></param>
    /// <returns></returns>
    public IEnumerable<SqlScriptCommand> Parse(string prmFile)
    {
        // The final true detects encoding from a byte-order mark and falls back to
        // Context.StreamEncoding; the returned list is fully built before the reader is disposed.
        using var reader = new StreamReader(prmFile, Context.StreamEncoding, true);

        return Parse(prmFile, reader);
    }

    /// <summary>
    /// Instantiates a new collection of sql command scripts
    /// from the parsed content in a given stream
    /// </summary>
    /// <param name="source"></param>
    /// <param name="stream"></param>
    /// <returns></returns>
    public IEnumerable<SqlScriptCommand> Parse(string source, StreamReader stream)
    {
        var scripts = new List<SqlScriptCommand>();
        var enableCommands = true;
        var line = 0;

        try
        {
            while (!stream.EndOfStream)
            {
                // Counted before reading so a wrapped ParseException reports the 1-based line
                // being processed.
                line++;
                
                var lineText = stream.ReadLine();
                
                // empty row &/ comment
                if (string.IsNullOrEmpty(lineText?.Trim()) || lineText.StartsWith(";"))
                {
                    continue;
                }

                // instruction
                if (lineText.StartsWith(":"))
                {
                    var command = lineText.ToLower().Trim();

                    // An :if is only evaluated while commands are enabled, and :endif re-enables
                    // unconditionally, so conditions do not nest: an inner :endif ends every open
                    // block.
                    if (command.StartsWith(":if") && enableCommands)
                    {
                        // Uses the second space-separated token of the lowercased directive, e.g.
                        // ":IF &LAND=SE" tests "&land=se".
                        enableCommands = CheckIfStatement(command.Split(' ')[1].Trim());
                    }
                    else if (command.StartsWith(":endif"))
                    {
                        enableCommands = true;
                    }
                    else if (enableCommands)
                    {
                        if (command.StartsWith(":cd"))
                        {
                            // Taken from the original line rather than the lowercased command, so
                            // the directory keeps its case.
                            Context.CurrentDirectory = lineText.Split(' ')[1];
                            
                            continue;
                        }

                        if (command.StartsWith(":slut"))
                        {
                            // :slut ends parsing at once and returns only the scripts collected so
                            // far.
                            return scripts;
                        }

                        if (command.StartsWith(":sqlcmd"))
                        {
                            var fileName = lineText.Split(' ')[1];

                            // For "sub\\create", the directory becomes "sub" and the file
                            // "create"; any further backslash segments are dropped.
                            if (fileName.Contains('\\'))
                            {
                                Context.CurrentDirectory = fileName.Split('\\')[0]; 
                                fileName = fileName.Split('\\')[1];
                            }

                            AddScriptCommand(fileName, scripts);
                        }
                    }

                    continue;
                }

                if (enableCommands)
                {
                    AddScriptCommand(lineText, scripts);
                }
            }
        }
        catch (Exception e)
        {
            // Wraps any failure, including a missing token after a directive, with the current
            // line number.
            throw new ParseException("Failed to parse file", source, line, e);
        }

        return scripts;
    }

    private void AddScriptCommand(string line, ICollection<SqlScriptCommand> scripts)
    {
        var scriptCommand = GetSqlScriptCommand(line);

        scripts.Add(scriptCommand);
    }

    /// <summary>
    /// For "load x=1" the arguments become {x: 1}; with three or more tokens, as in "load x=1 y=2",
    /// no argument is recorded.
    /// </summary>
    private SqlScriptCommand GetSqlScriptCommand(string line)
    {
        var scriptComponents = line.Trim().Split(' ');
        var arguments = new Dictionary<string, string>();

        // determine arguments
        if (scriptComponents.Length == 2 && scriptComponents[1].Contains('='))
        {
            var argument = scriptComponents[1].Split('=');
            
            arguments.Add(argument[0], argument[1]);
        }
        
        // Appends ".sql" when no such extension is present in any case, so "create" becomes
        // "create.sql" and "a.SQL" stays as it is.
        var fileName = scriptComponents[0].ToUpper()
            .EndsWith(".SQL") ? scriptComponents[0] : scriptComponents[0] + ".sql";
        
        // determine script file path
        var filePath = Context.GetFilePath(fileName);

        // determine severity
        var severity = SqlScriptCommand.SeverityType.Abort;
        if (line.ToUpper().Contains("SEVERITY=I"))
        {
            if (Context.SubSystem.Equals("ftb", StringComparison.InvariantCultureIgnoreCase) ||
                Context.SubSystem.Equals("BOU", StringComparison.InvariantCultureIgnoreCase))
            {
                severity = SqlScriptCommand.SeverityType.Ignore;
            }
        }

        return new SqlScriptCommand(filePath, arguments, severity);
    }

    /// <summary>
    /// "!=" is rewritten to "=" and the result negated, so "&amp;land!=se" is true when
    /// "&amp;land=se" matches no known value.
    /// </summary>
    private bool CheckIfStatement(string value)
    {
        if (value.Contains("!="))
        {
            value = value.Replace("!=", "=");

            return !GetIfValues(value).Any(i => i.Equals(value, StringComparison.InvariantCultureIgnoreCase));
        }

        return GetIfValues(value).Any(i => i.Equals(value, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// The fixed entries always apply, so "sqlserver" is always true and "oracle" never matches.
    /// Only a bare word with no "=" and no leading "&amp;" is also checked against the repository's
    /// customer and installation types.
    /// </summary>
    private IEnumerable<string> GetIfValues(string value)
    {
        var ifValues = new List<string>
        {
            "SQLServer",
            $"&LAND={Context.License.Country}",
            $"kundid={Context.License.CustomerId}",
            $"&dataurval={Context.DataSelection}"
        };

        if (!value.Contains("=") &&
            !value.Equals("oracle", StringComparison.InvariantCultureIgnoreCase) &&
            !value.Equals("sqlserver", StringComparison.InvariantCultureIgnoreCase) &&
            !value.StartsWith("&"))
        {
            ifValues.AddRange(PrmLogRepository.CustomerType);
            ifValues.AddRange(PrmLogRepository.InstallationType);
        }

        return ifValues;
        
    }
}

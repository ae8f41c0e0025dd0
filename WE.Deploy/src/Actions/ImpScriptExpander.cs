/*
 * Expands environment variables in the last field of selected WriteData and WriteDataOnce lines of
 * a pipe-separated script. The caller's StringBuilder is rewritten in place, and the return value
 * says whether any field changed. Variable names are looked up in the environment config
 * repository, and unknown names come back unchanged.
 */
using System;
using System.Text;
using WE.Deploy.DAL;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;

namespace WE.Deploy.Actions
{
    public class ImpScriptExpander
    {
        private readonly IEnvironmentConfigRepository _environmentConfigRepository;

        public ImpScriptExpander(IEnvironmentConfigRepository environmentConfigRepository)
        {
            _environmentConfigRepository = environmentConfigRepository;
        }

        /// <summary>
        /// Line endings are normalised to LF before splitting, and every line is written back with
        /// AppendLine. The text therefore gets platform line endings and a trailing newline even
        /// when false is returned.
        /// </summary>
        public bool Expand(StringBuilder script)
        {
            var scriptUpdated = false;
            var variableExpander = new VariableExpandAction(GetVariable);
            var scriptBuilder = new StringBuilder();

            var lines = script.Replace("\r\n", "\n").ToString().Split('\n');
            foreach (var scriptLine in lines)
            {
                if (ShouldEditScriptLine(scriptLine.TrimStart()))
                {
                    // The split stops at 8 parts, so the last part keeps any further pipes. Only
                    // lines with at least 7 pipes are expanded; for example, in
                    // "WriteData|a|b|c|d|e|f|x|y" the whole "x|y" is expanded as one value.
                    var splittedScriptLine = scriptLine.Split(new[] { '|' }, 8);
                    if (splittedScriptLine.Length > 7)
                    {
                        var property = splittedScriptLine[splittedScriptLine.Length - 1];
                        var expandedProperty = variableExpander.Expand(property);

                        // Strings are compared by value, so a field that expands to itself does
                        // not mark the script as updated.
                        if (expandedProperty != property)
                        {
                            scriptUpdated = true;
                            splittedScriptLine[splittedScriptLine.Length - 1] = expandedProperty;
                        }

                        scriptBuilder.AppendLine(string.Join("|", splittedScriptLine));
                    }
                    else
                        scriptBuilder.AppendLine(scriptLine);                        
                }
                else
                    scriptBuilder.AppendLine(scriptLine);
            }

            script.Clear();
            script.Append(scriptBuilder);

            return scriptUpdated;
        }

        private string GetVariable(string variable)
        {
            // An unknown variable returns its own name.
            if (!_environmentConfigRepository.HaveVariable(variable))
                return variable;

            return _environmentConfigRepository.GetVariable(variable);
        }

        /// <summary>
        /// The caller passes the line without leading whitespace, but the untrimmed line is what
        /// gets split and written back. One specific WriteDataOnce prefix under the catalog key is
        /// edited, other WriteData or WriteDataOnce lines on that key are left alone, any other
        /// WriteData or WriteDataOnce line is edited, and all other lines are kept. The specific
        /// prefix must be tested before the broader exclusion, or it would be excluded too.
        /// </summary>
        private static bool ShouldEditScriptLine(string scriptLine)
        {
            if (scriptLine.StartsWith("WriteData|") || scriptLine.StartsWith("WriteDataOnce|"))
            {
                if (scriptLine.StartsWith("WriteDataOnce|Gem.Kataloger|1|*|*|Entries|Gem.Root|"))
                    return true;

                if (scriptLine.StartsWith("WriteData|Gem.Kataloger|") || scriptLine.StartsWith("WriteDataOnce|Gem.Kataloger|"))
                    return false;

                return true;
            }

            return false;
        }
    }
}

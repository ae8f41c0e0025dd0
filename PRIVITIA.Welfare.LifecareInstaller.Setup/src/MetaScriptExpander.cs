using System;
using System.Text;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using WE.Deploy.DAL;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    /// <summary>
    /// Expands the [variables] of a meta script with the environment's values (as ImpScriptExpander does for
    /// imp scripts); a variable the environment lacks stays as it is. Returns whether the script changed.
    /// </summary>
    public class MetaScriptExpander
    {
        private readonly IEnvironmentConfigRepository _environmentConfigRepository;

        public MetaScriptExpander(IEnvironmentConfigRepository environmentConfigRepository)
        {
            _environmentConfigRepository = environmentConfigRepository;
        }

        public bool Expand(StringBuilder script)
        {
            var variableExpander = new VariableExpandAction(GetVariable);
            var expanded = new StringBuilder();
            var updated = false;

            foreach (var line in script.ToString().Replace("\r\n", "\n").Split('\n'))
            {
                var expandedLine = line.TrimStart().StartsWith("//", StringComparison.Ordinal) ? line : variableExpander.Expand(line);
                updated |= expandedLine != line;
                expanded.AppendLine(expandedLine);
            }

            if (updated)
            {
                script.Clear();
                script.Append(expanded);
            }

            return updated;
        }

        private string GetVariable(string variable)
        {
            return _environmentConfigRepository.HaveVariable(variable) ? _environmentConfigRepository.GetVariable(variable) : "[" + variable + "]";
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    /// <summary>Removes from a meta script the lines that write any of the given keys (a '|' field equal to the key).</summary>
    public static class MetaScriptFilter
    {
        public static void Filter(StringBuilder script, HashSet<string> keys)
        {
            var lines = script.ToString().Replace("\r\n", "\n").Split('\n');
            var kept = lines.Where(line => !line.Split('|').Any(field => keys.Contains(field.Trim()))).ToList();
            if (kept.Count == lines.Length)
            {
                return;
            }

            script.Clear();
            script.Append(string.Join(Environment.NewLine, kept));
        }
    }
}

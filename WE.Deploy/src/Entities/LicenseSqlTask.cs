/*
 * Parses one script line of a license SQL task into a script name, a run-once flag and an optional
 * starting version.
 */
using System.Collections.Generic;

namespace WE.Deploy.Entities;

public class LicenseSqlTask
{
    public string Script { get; }
    public bool RunOnce { get; }
    public string FromVersion { get; }

    public bool IsSqlScript => Script.ToLower().EndsWith(".sql");

    /// <summary>
    /// Expects "&lt;script&gt; &lt;options&gt;". For example, "x.sql /ONCE=J_5.2" gives RunOnce
    /// true and FromVersion "5.2", taken from the text after the first underscore. A line without
    /// exactly two space-separated parts, such as one with extra spaces, keeps only the script
    /// name.
    /// </summary>
    public LicenseSqlTask(string line)
    {
        var parts = line.Trim().Split(' ');

        Script = parts[0];

        if (parts.Length != 2)
        {
            return;
        }

        RunOnce = parts[1].Contains("/ONCE=J");

        var indexOf = parts[1].IndexOf("_", System.StringComparison.Ordinal);
        if (indexOf > 0) FromVersion = parts[1].Substring(indexOf + 1);
    }

    public bool ShouldExecute(DatabaseInstallContext context, IEnumerable<string> executedScripts)
    {
        return false;
    }
}

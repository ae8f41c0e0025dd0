/*
 * Contract that runs a collection of SqlScript items against the installed version number and
 * returns a ScriptResult.
 */
using System.Collections.Generic;

namespace WE.Deploy.Maintenance
{
    public interface ISqlScriptExecutor
    {
        ScriptResult Update(ICollection<SqlScript> scripts, int installedVersion);
    }
}

/*
 * Applies the update scripts newer than the installed version, in ascending order, to one
 * database. It stops at the first failure and reports the result as a ScriptResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVITIA.Welfare.Common.Data;
using PRIVITIA.Welfare.Common.Diagnostics;

namespace WE.Deploy.Maintenance
{
  public class SqlScriptExecutor : ISqlScriptExecutor
  {
    private readonly string _domain;
    private readonly Database _database;
    private readonly IDataParameter[] _installParameters;

    public SqlScriptExecutor(string domain, Database database, IEnumerable<IDataParameter> installParameters)
    {
      _domain = domain;
      _database = database;
      // Null install parameters become an empty array; the same parameter set is passed to every
      // script.
      _installParameters = new IDataParameter[0];
      if (installParameters != null)
      {
        _installParameters = installParameters.ToArray();
      }
    }

    public ScriptResult Update(ICollection<SqlScript> scripts, int installedVersion)
    {
      // Example: with installed version 3 and scripts 1 to 6, scripts 4, 5 and 6 run. If 5 fails
      // the result is (5, false) and 4 stays applied; otherwise it is (6, true).
      var scriptsToUpdate = scripts
        .Where(x => x.VersionNumber > installedVersion)
        .OrderBy(x => x.VersionNumber).ToArray();

      var databaseName = _database.Configuration.Name?.Replace("]", "]]");
      var useDatabaseCommandText = $"USE [{databaseName}]\r\n\r\n";

      foreach (var script in scriptsToUpdate)
      {
        try
        {
          // Each script runs in its own call, prefixed with USE for the configured database.
          _database.ExecuteNonQuery(CommandType.Text, useDatabaseCommandText + script.Content, _installParameters);
        }
        catch (Exception ex)
        {
          var message = $"Failed to run update script with version {script.VersionNumber}. Command text: {script.Content}";

          SysLogWithSource.ReportError<SqlScriptExecutor>(_domain, message, ex);
          return new ScriptResult(script.VersionNumber, false, ex.ToString());
        }
      }

      var lastRan = scriptsToUpdate.LastOrDefault();
      if (lastRan == null)
      {
        // Nothing newer to run, so the installed version is reported as successful.
        return new ScriptResult(installedVersion, true, "OK");
      }

      return new ScriptResult(lastRan.VersionNumber, true, "OK");
    }
  }
}

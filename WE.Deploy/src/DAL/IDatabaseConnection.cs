/*
 * Declares SQL execution on one connection. Rows come back as column-name dictionaries, and
 * parameters are given as name-to-string maps, so each parameter value is passed as text.
 */
using System.Collections.Generic;
using Microsoft.Data.SqlClient;

namespace WE.Deploy.DAL;

public interface IDatabaseConnection
{
  string GetSource();
  IEnumerable<Dictionary<string, object>> ExecuteReader(string sql, Dictionary<string, string> parameters);
  void ExecuteNonQuery(string sql, Dictionary<string, string> parameters);
  void ExecuteNonQuery(string sql);
  object ExecuteScalar(string sql, Dictionary<string, string> parameters);
  string ConnectionString { get; }
  SqlCredential? Credential { get; }
}

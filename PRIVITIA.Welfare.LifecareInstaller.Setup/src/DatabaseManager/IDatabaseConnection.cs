/*
 * Disposable database connection that runs a query with optional arguments, returning an affected
 * count or rows as string-keyed dictionaries.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.DatabaseManager
{
    public interface IDatabaseConnection : IDisposable
    {
        int ExecuteNonQuery(string query, object args = null);

        IEnumerable<Dictionary<string, object>> ExecuteReader(string query, object args = null);
    }
}

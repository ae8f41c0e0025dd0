/*
 * Holds the administrator logins an installation needs: one operating system login, one TSS login,
 * and any number of database logins keyed by string.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

public class AdminCredentials
{
    public OsCredentials OsCredentials { get; }

    public TssCredentials TssCredentials { get; }

    public Dictionary<string, DatabaseCredentials> DatabaseCredentials { get; }

    /// <summary>
    /// Starts with empty credential objects and an empty dictionary, so the three properties are
    /// non-null and can be filled in place.
    /// </summary>
    public AdminCredentials() : this(new OsCredentials(), new TssCredentials(), new Dictionary<string, DatabaseCredentials>())
    {
    }

    /// <summary>
    /// Stores the given objects as passed, null included; the dictionary is kept by reference, so
    /// later changes through either reference are shared.
    /// </summary>
    public AdminCredentials(
        OsCredentials osCredentials,
        TssCredentials tssCredentials,
        Dictionary<string, DatabaseCredentials> databaseCredentials)
    {
        OsCredentials = osCredentials;
        TssCredentials = tssCredentials;
        DatabaseCredentials = databaseCredentials;
    }
}

public class OsCredentials
{
    public string User { get; set; }

    public string Password { get; set; }
}

public class DatabaseCredentials
{
    public string Source { get; set; }

    public string User { get; set; }

    public string Password { get; set; }
}

public class TssCredentials
{
    public string Source { get; set; }

    public string User { get; set; }

    public string Password { get; set; }
}

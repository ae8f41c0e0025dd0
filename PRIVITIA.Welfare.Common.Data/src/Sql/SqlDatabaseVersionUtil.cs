/*
 * Reads SQL Server product versions such as "15.0.2000.5" (SERVERPROPERTY('ProductVersion')):
 * compares two of them part by part, and names the release a version belongs to.
 */
using System;
using System.Linq;

namespace PRIVITIA.Welfare.Common.Data.Sql;

public static class SqlDatabaseVersionUtil
{
    /// <summary>
    /// Less than zero when version1 is older than version2, zero when equal, greater than zero
    /// when newer. Missing trailing parts count as 0, so "15.0" equals "15.0.0.0".
    /// </summary>
    public static int Compare(string version1, string version2)
    {
        var parts1 = Parse(version1);
        var parts2 = Parse(version2);
        for (var i = 0; i < Math.Max(parts1.Length, parts2.Length); i++)
        {
            var result = (i < parts1.Length ? parts1[i] : 0).CompareTo(i < parts2.Length ? parts2[i] : 0);
            if (result != 0)
            {
                return result;
            }
        }
        return 0;
    }

    /// <summary>
    /// The release name, e.g. "Microsoft SQL Server 2019" for "15.0.2000.5"; a version of no known
    /// release gives just "Microsoft SQL Server".
    /// </summary>
    public static string ToFriendlyVersion(string productVersion)
    {
        var parts = Parse(productVersion);
        var minor = parts.Length > 1 ? parts[1] : 0;
        switch (parts[0])
        {
            case 8: return "Microsoft SQL Server 2000";
            case 9: return "Microsoft SQL Server 2005";
            case 10: return minor >= 50 ? "Microsoft SQL Server 2008 R2" : "Microsoft SQL Server 2008";
            case 11: return "Microsoft SQL Server 2012";
            case 12: return "Microsoft SQL Server 2014";
            case 13: return "Microsoft SQL Server 2016";
            case 14: return "Microsoft SQL Server 2017";
            case 15: return "Microsoft SQL Server 2019";
            case 16: return "Microsoft SQL Server 2022";
            case 17: return "Microsoft SQL Server 2025";
            default: return "Microsoft SQL Server";
        }
    }

    private static int[] Parse(string version)
    {
        if (version == null)
        {
            throw new ArgumentNullException(nameof(version));
        }
        return version.Trim().Split('.').Select(int.Parse).ToArray();
    }
}

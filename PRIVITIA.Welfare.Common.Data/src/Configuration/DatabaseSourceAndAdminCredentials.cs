/*
 * Carries a SQL source with SQL login and admin credentials as plain settable strings.
 */
namespace PRIVITIA.Welfare.Common.Data.Configuration;

public class DatabaseSourceAndAdminCredentials
{
    public string SqlUsername { get; set; }

    public string SqlPassword { get; set; }

    public string SqlSource { get; set; }

    public string AdminUsername { get; set; }

    public string AdminPassword { get; set; }
}

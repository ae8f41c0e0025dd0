/*
 * Immutable copy of one DatabaseVersion row; Zero stands for a database with no recorded install,
 * at version 0 and marked successful.
 */
using System;

namespace WE.Deploy.Maintenance
{
  public class DbVersion
  {
    public readonly DateTime InstallStarted;
    public readonly bool Success;
    public readonly int Version;
    public readonly string AddedBy;

    public DbVersion(DateTime installStarted, bool success, int version, string addedBy)
    {
      InstallStarted = installStarted;
      Success = success;
      Version = version;
      AddedBy = addedBy;
    }

    public static DbVersion Zero = new DbVersion(DateTime.MinValue, true, 0, "Machine");
  }
}

/*
 * Sizes in megabytes for data and log files used when creating a database.
 */
namespace WE.Deploy.DAL;

public class DbSettings
{
  public int SizeMb { get; set; }
  public int MaxSizeMb { get; set; }
  public int GrowthMb { get; set; }
  public int LogSizeMb { get; set; }
  public int LogMaxSizeMb { get; set; }
  public int LogGrowthMb { get; set; }
}

/*
 * Holds a target version string that is set only at construction.
 */
namespace WE.Deploy.Entities
{
	public class DatabaseVersion
	{
		public string TargetVersion { get; private set; }

		public DatabaseVersion(string targetVersion)
		{
			TargetVersion = targetVersion;
		}
	}
}

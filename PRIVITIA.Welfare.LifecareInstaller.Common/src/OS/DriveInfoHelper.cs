/*
 * IDriveInfoHelper over System.IO.DriveInfo: the free space available to the current user on a drive.
 */
using System.IO;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.OS
{
	public class DriveInfoHelper : IDriveInfoHelper
	{
		public long GetTotalAvailableFreeSpace(string driveName)
		{
			return new DriveInfo(driveName).AvailableFreeSpace;
		}
	}
}

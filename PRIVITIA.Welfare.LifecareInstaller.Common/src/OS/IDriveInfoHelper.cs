/*
 * Returns the total available free space of a named drive as a long.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.OS
{
    public interface IDriveInfoHelper
    {
        long GetTotalAvailableFreeSpace(string driveName);
    }
}

/*
 * Creates an IDirectoryInfo for the given path string.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.OS
{
	public interface IDirectoryInfoFactory
	{
		IDirectoryInfo CreateDirectoryInfo(string path);
	}
}

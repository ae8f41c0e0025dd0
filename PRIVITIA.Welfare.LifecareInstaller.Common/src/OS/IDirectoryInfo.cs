/*
 * Wraps a directory: subdirectories found by search pattern, creation time, name and full name.
 */
using System;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.OS
{
	public interface IDirectoryInfo
	{
		IDirectoryInfo[] GetDirectories(string searchPattern);
		DateTime CreationTime { get; }
		string Name { get; }
		string FullName { get; }
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Lang;
using WE.Deploy.Entities;

namespace WE.Deploy.Actions
{
	internal class CleanFolderAction
	{
		private readonly ISysLogBase _log;
		private const string ToBeDeletedFolder = "toBeDeleted";
		public CleanFolderAction(ISysLogBase log)
		{
			_log = log;
		}
		public void CleanIfNeeded(string physicalPath, IisAppConfig appConfig, IUnzipAction unzipAction)
		{
			if (!appConfig.CleanDeploy)
			{
				return;
			}
			if (!Directory.Exists(physicalPath))
			{
				return;
			}
			var extraFilesNotFoundInZip = GetExtraFilesNotFoundInZip(physicalPath, unzipAction);
			var first = true;
			foreach (var extraFile in extraFilesNotFoundInZip)
			{
				var filePath = Path.GetFullPath(Path.Combine(physicalPath, extraFile));
				var fileName = Path.GetFileName(extraFile).ToLowerInvariant();
				var fileExtension = Path.GetExtension(fileName).ToLowerInvariant();
				if (extraFile.StartsWith(ToBeDeletedFolder, StringComparison.InvariantCultureIgnoreCase)
					|| fileName.Equals("app_offline.htm") || fileExtension.Equals(".log") || fileExtension.Equals(".txt")
					|| (fileExtension.Equals(".config") &&  !fileName.Equals("web.config")))
				{
					continue;
				}
				if (ShouldExcludeFromCleanDeploy(physicalPath, filePath, appConfig.ExcludeFromCleanDeploy))
				{
					continue;
				}
			    if (first)
			    {
			        TryDeleteAndMove(physicalPath, extraFile, true);
			        first = false;
			    }
			    else
			    {
					TryDeleteAndMove(physicalPath, extraFile, false);
				}
			}
			// Clean up empty directories after file cleanup
			CleanEmptyDirectories(physicalPath, appConfig.ExcludeFromCleanDeploy);
		}
		private string[] GetExtraFilesNotFoundInZip(string physicalPath, IUnzipAction unzipAction)
		{
			var rootLength = physicalPath.Length + ((physicalPath[physicalPath.Length - 1] == '\\') ? 0 : 1);
			var localFiles = Directory
								.GetFiles(physicalPath, "*", SearchOption.AllDirectories)
								.Select(p => p.Remove(0, rootLength));
			var zipFiles = unzipAction.GetFilePaths().Select(f => f.Replace("/", "\\"));
			return localFiles.Except(zipFiles).ToArray();
		}
		/// <summary>
		/// Checks if a file should be excluded from cleanup based on the ExcludeFromCleanDeploy configuration.
		/// </summary>
		/// <param name="basePath">The base path of the application.</param>
		/// <param name="filePath">The full path of the file to check.</param>
		/// <param name="excludedItems">The list of configured exclusions.</param>
		/// <returns>True if the file should be excluded from cleanup, false otherwise.</returns>
		private static bool ShouldExcludeFromCleanDeploy(string basePath, string filePath, IEnumerable<string> excludedItems)
		{
			// Check if the relative path matches any exclusion
			foreach (var excludedItem in excludedItems)
			{
				// Normalize the excluded item path
				var normalizedExcludedItem = excludedItem.Trim(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				var excludedFullPath = Path.GetFullPath(Path.Combine(basePath, normalizedExcludedItem));
				// Split both paths into segments
				var filePathSegments = filePath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
											   .ToList();
				var excludedPathSegments = excludedFullPath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
														   .ToList();
				// Check if it's a directory (exclude all subdirectories and files)
				if (IsDirectory(excludedFullPath))
				{
					// Check if the file path starts with the excluded directory path
					if (filePathSegments.StartsWith(excludedPathSegments, StringComparison.InvariantCultureIgnoreCase))
					{
						return true;
					}
				}
				else
				{
					// It's a specific file, only exclude exact matches
					if (filePathSegments.StartsWith(excludedPathSegments, StringComparison.InvariantCultureIgnoreCase) && 
						filePathSegments.Count == excludedPathSegments.Count)
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Determines if a path points to a directory.
		/// </summary>
		/// <param name="path">The path to check.</param>
		/// <returns>True if the path is a directory, false otherwise.</returns>
		private static bool IsDirectory(string path)
		{
			try
			{
				return File.GetAttributes(path).HasFlag(FileAttributes.Directory);
			}
			catch (Exception)
			{
				// If the path doesn't exist, we assume it's a file for safety (only exclude exact match)
				return false;
			}
		}
		private void TryDeleteAndMove(string rootPath, string filePath, bool sleep = true)
		{
			var fullFilePath = rootPath + "\\" + filePath;
			var fileName = Path.GetFileName(filePath);
			try
			{
				FileUtil.SetWriteableAndDelete(fullFilePath, _log);
			}
			catch (Exception)
			{
				var fullToBeDeletedFolder = rootPath + $"\\{ToBeDeletedFolder}";
				if (!Directory.Exists(fullToBeDeletedFolder))
				{
					Directory.CreateDirectory(fullToBeDeletedFolder);
				}
				if (sleep)
				{
					_log.ReportDebug($"Failed deleting extra file {fileName}. Let's wait a while and then try moving the file instead.");
					Thread.Sleep(2000);
					try
					{
						// The move action works on locked files - this means that we don't have to
						// wait for files to be unlocked!
						_log.ReportDebug($"Moving locked file {fileName} to {fullToBeDeletedFolder}");
						File.Move(fullFilePath, fullToBeDeletedFolder + "\\" + Guid.NewGuid().ToString("N").ToUpper() + "_" + fileName);
						return;
					}
					catch
					{
						// If above move fails, let's wait even longer - then it should work!
						_log.ReportDebug("Failed moving file. Wait even longer and try a final time.");
						Thread.Sleep(2000 * 15);
						File.Move(fullFilePath, fullToBeDeletedFolder + "\\" + Guid.NewGuid().ToString("N").ToUpper() + "_" + fileName);
						return;
					}
				}
				// For subsequent attempts, move the file directly without delays
				File.Move(fullFilePath, fullToBeDeletedFolder + "\\" + Guid.NewGuid().ToString("N").ToUpper() + "_" + fileName);
			}
		}
		
		/// <summary>
		/// Cleans up empty directories within the application physical path.
		/// This method recursively removes empty directories, starting from the deepest level.
		/// </summary>
		/// <param name="physicalPath">The root physical path of the application.</param>
		/// <param name="excludedItems">The list of configured exclusions.</param>
		private void CleanEmptyDirectories(string physicalPath, IList<string> excludedItems)
		{
			try
			{
				// Get all directories, sorted by depth (deepest first) to ensure we delete empty leaf directories first
				var directories = Directory.GetDirectories(physicalPath, "*", SearchOption.AllDirectories)
										   .OrderByDescending(d => d.Length)
										   .ToList();
				
				foreach (var directory in directories)
				{
					// Skip the toBeDeleted folder and any excluded directories
					if (directory.EndsWith($"\\{ToBeDeletedFolder}", StringComparison.InvariantCultureIgnoreCase) ||
						directory.Contains($"\\{ToBeDeletedFolder}\\") ||
						ShouldExcludeDirectoryFromCleanDeploy(physicalPath, directory, excludedItems))
					{
						continue;
					}
					
					// Check if directory is empty
					if (IsDirectoryEmpty(directory))
					{
						try
						{
							Directory.Delete(directory, false); // false = don't delete recursively, only if empty
							_log.ReportDebug($"Deleted empty directory: {directory}");
						}
						catch (Exception ex)
						{
							_log.ReportDebug($"Failed to delete empty directory {directory}: {ex.Message}");
						}
					}
				}
			}
			catch (Exception ex)
			{
				_log.ReportWarning($"Error while cleaning empty directories: {ex.Message}", ex);
			}
		}
		
		/// <summary>
		/// Checks if a directory should be excluded from cleanup based on the ExcludeFromCleanDeploy configuration.
		/// </summary>
		/// <param name="basePath">The base path of the application.</param>
		/// <param name="directoryPath">The full path of the directory to check.</param>
		/// <param name="excludedItems">The list of configured exclusions.</param>
		/// <returns>True if the directory should be excluded from cleanup, false otherwise.</returns>
		private static bool ShouldExcludeDirectoryFromCleanDeploy(string basePath, string directoryPath, IEnumerable<string> excludedItems)
		{
			// Check if the directory path matches any exclusion
			foreach (var excludedItem in excludedItems)
			{
				// Normalize the excluded item path
				var normalizedExcludedItem = excludedItem.Trim(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				var excludedFullPath = Path.GetFullPath(Path.Combine(basePath, normalizedExcludedItem));
				// Split both paths into segments
				var directoryPathSegments = directoryPath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
														  .ToList();
				var excludedPathSegments = excludedFullPath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
															  .ToList();
				// Check if the directory path starts with the excluded path (to exclude subdirectories too)
				if (directoryPathSegments.StartsWith(excludedPathSegments, StringComparison.InvariantCultureIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Checks if a directory is empty (contains no files or subdirectories).
		/// </summary>
		/// <param name="path">The directory path to check.</param>
		/// <returns>True if the directory is empty, false otherwise.</returns>
		private static bool IsDirectoryEmpty(string path)
		{
			try
			{
				return !Directory.EnumerateFileSystemEntries(path).Any();
			}
			catch (Exception)
			{
				// If we can't access the directory, assume it's not empty for safety
				return false;
			}
		}
		
		public void Cleanup(IisAppConfig appConfig)
		{
			FileUtil.TryDeleteFolder(appConfig.PhysicalPath + "\\toBeDeleted");
		}
	}
}

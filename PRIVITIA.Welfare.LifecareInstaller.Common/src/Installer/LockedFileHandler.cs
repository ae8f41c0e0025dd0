/*
 * Decides what to do when an installation meets a locked file. Handle may kill processes that
 * could hold the lock, restarts IIS application pools unless only classic parts are installed, and
 * reports whether the file is on the fatal list. The list of killable process names is read once,
 * in the constructor, from an embedded text resource. Kill attempts and their failures are logged
 * at verbose level.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
	public class LockedFileHandler
	{
		private readonly ILog _log;
		private readonly InstallationType _installationType;
		private readonly bool _killProcessesOnLockedServerBinaries;
		private readonly bool _onlyClassic;
		private readonly IList<string> _processesThatCanBeKilledDuringInstallation;
		
		/// <summary>
		/// File names matched case-insensitively against the locked file's name only, not its
		/// folder.
		/// </summary>
		private readonly List<string> _fatalFiles = new List<string>
		{
			"tcmcom.dll",
		};

		public LockedFileHandler(ILog log, InstallationType installationType, bool killProcessesOnLockedServerBinaries, bool onlyClassic)
		{
			_log = log;
			_installationType = installationType;
			_killProcessesOnLockedServerBinaries = killProcessesOnLockedServerBinaries;
			_onlyClassic = onlyClassic;
			// ToList forces the lazy resource read here, so the stream is read once and then
			// closed.
			_processesThatCanBeKilledDuringInstallation = GetKillableProcesses().ToList();
		}

		/// <summary>
		/// Returns wether file is fatal or not.
		/// </summary>
		public bool Handle(string lockedFilePath)
		{
			// Killing happens only when enabled and when either server binaries are part of this
			// installation or the locked file is itself an executable.
			if (_killProcessesOnLockedServerBinaries)
			{
				if (_installationType.HasFlag(InstallationType.UpdateServerBinaries) || lockedFilePath.EndsWith(".exe", StringComparison.CurrentCultureIgnoreCase))
				{
					_log.TraceMsg(LogEventType.Information, "Silent installation. Lets kill some known processes that can lock files");
					KillKnownPotentialLockingProcesses(lockedFilePath);
				}
			}

			if (!_onlyClassic)
			{
				IisAppPoolUtil.RestartAppPools(_log);
			}
			return IsFatalFile(lockedFilePath);

		}

		private bool IsFatalFile(string filePath)
		{
			var fileName = Path.GetFileName(filePath);
			return !string.IsNullOrWhiteSpace(fileName) && _fatalFiles.Any(fatalFile => fatalFile.Equals(fileName, StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// Failures to kill are logged and skipped. The one-second pause runs after the scan even
		/// if nothing was killed.
		/// </summary>
		private void KillKnownPotentialLockingProcesses(string lockedFilePath)
		{
			foreach (Process process in Process.GetProcesses())
			{
				int id = process.Id;
				// ProcessName carries no extension, so ".exe" is appended to compare it with file
				// names.
				string processFileName = process.ProcessName + ".exe";
				if (ProcessKnownAndKillable(lockedFilePath, processFileName))
				{
					try
					{
						process.Kill();
						_log.TraceMsg(LogEventType.Verbose, "Killed process {0} ({1})", id, processFileName);
					}
					catch (Exception ex)
					{
						_log.TraceMsg(LogEventType.Verbose, ex, "Can't kill process {0} ({1})", id, processFileName);
					}
				}
			}
			Thread.Sleep(1000);
		}

		/// <summary>
		/// For a locked non-exe file, any process in the embedded killable list qualifies. For a
		/// locked exe, only the process with that exact file name qualifies. For example, a locked
		/// "Foo.EXE" matches process "foo", seen as "foo.exe", ignoring case.
		/// </summary>
		private bool ProcessKnownAndKillable(string lockedFilePath, string processPath)
		{
			if (!lockedFilePath.EndsWith(".exe", StringComparison.InvariantCultureIgnoreCase))
			{
				return _processesThatCanBeKilledDuringInstallation.Any(processName => processName.Equals(Path.GetFileName(processPath), StringComparison.CurrentCultureIgnoreCase));
			}
			return processPath.Equals(Path.GetFileName(lockedFilePath), StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// A missing resource is logged and yields an empty list, so only locked executables can
		/// then lead to kills.
		/// </summary>
		private IEnumerable<string> GetKillableProcesses()
		{
			using (var manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PRIVITIA.Welfare.LifecareInstaller.Common.Resources.ExeFilesThatCanBeKilledDuringInstall.txt"))
			{
				if (manifestResourceStream != null)
				{
					using (var streamReader = new StreamReader(manifestResourceStream, Encoding.Default))
					{
						while (!streamReader.EndOfStream)
						{
							yield return streamReader.ReadLine();
						}
					}
				}
				else
				{
					_log.TraceMsg(LogEventType.Verbose, "Failed to list killable processes");
				}
			}
		}
	}
}

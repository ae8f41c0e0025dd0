/*
 * Wraps an external process: file name, arguments, exit code, start and wait. Communicate takes a
 * handler for output strings and returns a StreamWriter.
 */
using System.IO;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.OS
{
	public interface IProcess
	{
		string FileName { get; }
		string Arguments { get; }
		int ExitCode { get; }

		void Start();
		void WaitForExit();
		StreamWriter Communicate(StringEventHandler eventDataHandler);
	}

	public delegate void StringEventHandler(string output);
}

/*
 * A console program run without a window, its input redirected to the writer Communicate returns and
 * every line it writes (output and error) handed to the caller's handler.
 */
using System.Diagnostics;
using System.IO;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.OS
{
	public class HeadlessCliProcess : IProcess
	{
		private readonly System.Diagnostics.Process _process;

		public HeadlessCliProcess(string fileName, string arguments)
		{
			_process = new System.Diagnostics.Process
			{
				StartInfo = new ProcessStartInfo(fileName, arguments)
				{
					UseShellExecute = false,
					CreateNoWindow = true,
					RedirectStandardInput = true,
					RedirectStandardOutput = true,
					RedirectStandardError = true
				}
			};
		}

		public string FileName => _process.StartInfo.FileName;
		public string Arguments => _process.StartInfo.Arguments;
		public int ExitCode => _process.ExitCode;

		public void Start()
		{
			_process.Start();
		}

		public void WaitForExit()
		{
			_process.WaitForExit();
		}

		public StreamWriter Communicate(StringEventHandler eventDataHandler)
		{
			_process.OutputDataReceived += (sender, e) => { if (e.Data != null) eventDataHandler(e.Data); };
			_process.ErrorDataReceived += (sender, e) => { if (e.Data != null) eventDataHandler(e.Data); };
			_process.BeginOutputReadLine();
			_process.BeginErrorReadLine();
			_process.StandardInput.AutoFlush = true;
			return _process.StandardInput;
		}
	}
}

/*
 * Registers a COM server on this machine with regsvr32 (silent: no message boxes).
 */
using System.Diagnostics;
using PRIVITIA.Welfare.Common.Diagnostics;
using WE.Deploy.Entities;

namespace WE.Deploy.Actions
{
    public class ComServer
    {
        private readonly ISysLogBase _log;

        public ComServer(ISysLogBase log)
        {
            _log = log;
        }

        public void Register(string path, bool silent)
        {
            // _log may be null, in which case logging is skipped.
            _log?.ReportInformation("Registering COM server " + path);
            // The /s switch suppresses regsvr32's message boxes. Quoting the path keeps a path
            // with spaces as one argument.
            var startInfo = new ProcessStartInfo("regsvr32.exe", (silent ? "/s " : string.Empty) + "\"" + path + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using (var process = Process.Start(startInfo))
            {
                // The exit code is the only success signal, so the call blocks until regsvr32
                // ends. A nonzero code becomes a DeployPackageException that carries the path and
                // the code.
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new DeployPackageException("regsvr32 failed to register " + path + " (" + process.ExitCode + ")");
                }
            }
        }
    }
}

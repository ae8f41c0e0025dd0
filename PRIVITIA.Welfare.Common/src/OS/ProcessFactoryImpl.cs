/*
 * Starts processes through System.Diagnostics.Process, behind IProcessFactory and IProcess.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    using System.Diagnostics;
    using System.IO;

    public class ProcessFactoryImpl : IProcessFactory
    {
        /// <summary>
        /// Each call starts a new operating system process and wraps it in a ProcessImpl, so
        /// callers use it only through IProcess.
        /// </summary>
        public IProcess Start(ProcessStartInfo startInfo)
        {
            return new ProcessImpl(Process.Start(startInfo));
        }
    }

    public class ProcessImpl : IProcess
    {
        private readonly Process _process;

        public ProcessImpl(Process process)
        {
            _process = process;
        }

        /// <summary>
        /// Process.ExitCode throws until the process has exited, so callers call WaitForExit first.
        /// </summary>
        public int ExitCode { get { return _process.ExitCode; } }
        public ProcessStartInfo StartInfo { get { return _process.StartInfo; } }
        /// <summary>
        /// The standard streams can be read or written only when startInfo asked to redirect them.
        /// </summary>
        public StreamReader StandardError { get { return _process.StandardError; } }
        public StreamWriter StandardInput { get { return _process.StandardInput; } }
        public StreamReader StandardOutput { get { return _process.StandardOutput; } }

        public void WaitForExit()
        {
            _process.WaitForExit();
        }

        /// <summary>
        /// Every member forwards to the wrapped Process, so after Dispose the wrapper cannot be
        /// used.
        /// </summary>
        public void Dispose()
        {
            _process.Dispose();
        }
    }
}

/*
 * A started process that exposes its exit code, start settings and standard streams. Because it is
 * IDisposable, whoever receives it from IProcessFactory.Start is responsible for disposing it.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace PRIVITIA.Welfare.Common.OS
{
    public interface IProcess : IDisposable
    {
        int ExitCode { get; }
        ProcessStartInfo StartInfo { get; }
        void WaitForExit();
        StreamReader StandardError { get; }
        StreamWriter StandardInput { get; }
        StreamReader StandardOutput { get; }
    }
}

/*
 * Starts a process from a ProcessStartInfo and hands back a disposable IProcess.
 */
using System.Diagnostics;

namespace PRIVITIA.Welfare.Common.OS
{
    public interface IProcessFactory
    {
        IProcess Start(ProcessStartInfo startInfo);
    }
}

/*
 * Accepts syslog items through SafeAdd, with domain, subdomain, source, facility, level, message
 * and a context list, plus either content text or an exception. It also exposes IsRunning, a
 * message list and a Singleton instance.
 */
using PRIVITIA.Welfare.Common.SysLogAgent;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    public interface ISysLogDispatcher
    {
        string SafeAdd(string domain, string subDomain,string source, Facility facility,
            LogLevel level, string message, string content, List<SysLogItemContext> infoList);

        string SafeAdd(
            string domain, string subDomain, string source, Facility facility, LogLevel level, string message, System.Exception e,
            List<SysLogItemContext> infoList);

        bool IsRunning { get; }
        List<string> ListMessages { get; }
        ISysLogDispatcher Singleton { get; }
    }
}

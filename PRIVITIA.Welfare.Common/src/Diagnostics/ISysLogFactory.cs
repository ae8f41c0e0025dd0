/*
 * Creates ISysLogBase loggers for a source and domain, as system or security logs, optionally
 * seeded with key and value information. One overload takes the facility directly.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    public interface ISysLogFactory
    {
        ISysLogBase CreateSysLog(string source, string domain);
        ISysLogBase CreateSysLog(string source, string domain, Dictionary<string, string> information);

        ISysLogBase CreateSecurityLog(string source, string domain);
        ISysLogBase CreateSecurityLog(string source, string domain, Dictionary<string, string> information);
        
        ISysLogBase CreateSysLog(string source, string domain, SysLogAgent.Facility facility,Dictionary<string, string> information);
    }
}

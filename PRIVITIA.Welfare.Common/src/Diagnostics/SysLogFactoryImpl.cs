using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    /// <summary>
    /// Factory class to create <see cref="SysLog"/> instances
    /// </summary>
    public class SysLogFactoryImpl : ISysLogFactory
    {
        /// <summary>
        /// Create a syslog with <see cref="Facility.Application"/> with domain and source filled in.
        /// Information that need to be added for each log should use <see cref="ISysLogBase.AddInformation"/>
        /// </summary>
        public ISysLogBase CreateSysLog(string source, string domain)
        {
            return CreateSysLog(source, domain, SysLogAgent.Facility.Application, null);
        }

        /// <summary>
        /// Create a syslog with <see cref="Facility.Application"/> with domain and source filled in.
        /// Information that will be added for each log is provided in this method
        /// </summary>
        public ISysLogBase CreateSysLog(string source, string domain, Dictionary<string, string> information)
        {
            return CreateSysLog(source, domain, SysLogAgent.Facility.Application, information);
        }

        /// <summary>
        /// Create a security report with <see cref="Facility.Security"/> with domain and source filled in.
        /// Information that need to be added for each log should use <see cref="ISysLogBase.AddInformation"/>
        /// </summary>
        public ISysLogBase CreateSecurityLog(string source, string domain)
        {
            return CreateSysLog(source, domain, SysLogAgent.Facility.Security, null);
        }

        /// <summary>
        /// Create a security report with <see cref="Facility.Security"/> with domain and source filled in.
        /// Information that will be added for each log is provided in this method
        /// </summary>
        public ISysLogBase CreateSecurityLog(string source, string domain, Dictionary<string, string> information)
        {
            return CreateSysLog(source, domain, SysLogAgent.Facility.Security, information);
        }

        /// <summary>
        /// Create a syslog with custom <see cref="Facility"/> with domain and source filled in.
        /// Information that will be added for each log is provided in this method
        /// </summary>
        public ISysLogBase CreateSysLog(string source, string domain, SysLogAgent.Facility facility, Dictionary<string, string> information)
        {
            var log = new SysLog(source, domain, facility);
            if (information != null)
                information.ForEach(i => log.AddInformation(i.Key, i.Value));
            return log;
        }
    }
}

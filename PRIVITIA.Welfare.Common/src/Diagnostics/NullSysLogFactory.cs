using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    /// <summary>
    /// Factory class to create <see cref="NullSysLog"/> instances that don't do anything when reporting
    /// </summary>
    public class NullSysLogFactory : ISysLogFactory
    {
        /// <summary>
        /// Create a security report with <see cref="Facility.Security"/> with domain and source filled in.
        /// Information that need to be added for each log should use <see cref="ISysLogBase.AddInformation"/>
        /// </summary>
        public ISysLogBase CreateSecurityLog(string source, string domain)
        {
            return new NullSysLog();
        }

        /// <summary>
        /// Create a security report with <see cref="Facility.Security"/> with domain and source filled in.
        /// Information that will be added for each log is provided in this method
        /// </summary>
        public ISysLogBase CreateSecurityLog(string source, string domain, Dictionary<string, string> information)
        {
            return new NullSysLog();
        }

        /// <summary>
        /// Create a syslog with <see cref="Facility.Application"/> with domain and source filled in.
        /// Information that need to be added for each log should use <see cref="ISysLogBase.AddInformation"/>
        /// </summary>
        public ISysLogBase CreateSysLog(string source, string domain)
        {
            return new NullSysLog();
        }

        /// <summary>
        /// Create a syslog with <see cref="Facility.Application"/> with domain and source filled in.
        /// Information that will be added for each log is provided in this method
        /// </summary>
        public ISysLogBase CreateSysLog(string source, string domain, Dictionary<string, string> information)
        {
            return new NullSysLog();
        }

        /// <summary>
        /// Create a syslog with custom <see cref="Facility"/> with domain and source filled in.
        /// Information that will be added for each log is provided in this method
        /// </summary>
        public ISysLogBase CreateSysLog(string source, string domain, SysLogAgent.Facility facility, Dictionary<string, string> information)
        {
            return new NullSysLog();
        }
    }
}

/*
 * Chooses which legacy log object each created logger or builder will construct on every log call.
 * The audit facility yields a security log, and any other facility, or none, yields a syslog bound
 * to the domain looked up by id.
 */
using System;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using Velletec.SysLog.Client.Abstractions;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Logging
{
    public class LegacySysLoggerFactory : ISysLoggerFactory
    {
        public ISysLogger CreateLogger(SysLogFacility? facility, string source, string domainId)
            => new LegacySysLogger(CreateLogFactory(facility, source, domainId));

        public ISysLoggerBuilder CreateLoggerBuilder(SysLogFacility? facility, string source, string domainId)
            => new LegacySysLoggerBuilder(CreateLogFactory(facility, source, domainId));

        private static Func<ISysLogBase> CreateLogFactory(SysLogFacility? facility, string source, string domainId)
        {
            // A null facility compares unequal to Audit, so it takes the syslog path.
            if (facility == SysLogFacility.Audit)
            {
                return () => new SecurityLog(source, domainId);
            }

            return () => new SysLog(source, (IConfigurationDomain) ConfigurationManager.GetDomain(domainId));
        }
    }
}

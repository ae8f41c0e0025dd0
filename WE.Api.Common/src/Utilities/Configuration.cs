/*
 * Exposes readers and writers for one domain and for the system domain by wrapping a
 * DomainConfiguration and a SystemConfiguration, each of which creates them on first use.
 */
using WE.Api.Common.Interfaces;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;

namespace WE.Api.Common.Utilities
{
    public class Configuration : IConfiguration
    {
        private readonly IDomainConfiguration _domainConfiguration;
        private readonly ISystemConfiguration _systemConfiguration;

        /// <summary>
        /// DomainConfiguration throws ArgumentException here when domainId is null or empty.
        /// </summary>
        public Configuration(string domainId)
        {
            _domainConfiguration = new DomainConfiguration(domainId);
            _systemConfiguration = new SystemConfiguration();
        }

        public IConfigurationReader2 DomainReader
        {
            get { return _domainConfiguration.DomainReader; }
        }

        public IConfigurationWriter DomainWriter
        {
            get { return _domainConfiguration.DomainWriter; }
        }

        public IConfigurationReader2 SystemReader
        {
            get { return _systemConfiguration.SystemReader; }
        }

        public IConfigurationWriter SystemWriter
        {
            get { return _systemConfiguration.SystemWriter; }
        }

        /// <summary>
        /// Flushes the system writer before the domain writer, and each flush is skipped if that
        /// writer was never requested.
        /// </summary>
        public void Flush()
        {
            _systemConfiguration.Flush();
            _domainConfiguration.Flush();
        }
    }
}

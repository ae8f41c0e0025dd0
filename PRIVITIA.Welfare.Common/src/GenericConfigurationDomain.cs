using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using System.Configuration;

namespace PRIVITIA.Welfare.Common
{
    /// <summary>
    /// Configuration domain implementation that supports setting domains at runtime.
    /// </summary>
    public class GenericConfigurationDomain : ConfigurationDomain
    {
        public GenericConfigurationDomain() : this("*") { }
        /// <summary>
        /// Creates a domain object that matches any number of domains sharing the same domain prefix.
        /// </summary>
        public GenericConfigurationDomain(string domainId)
            : base(new ConfigurationDomainInfo() { DomainId = domainId, DomainName = domainId, DomainDescription = "Generic domain" })
        {
        }
        /// <summary>
        /// Creates a domain with a specific id.
        /// </summary>
        public GenericConfigurationDomain(string domainId, string domainName)
            : base(new ConfigurationDomainInfo() { DomainId = domainId, DomainName = domainName, DomainDescription = "Generic domain" })
        {
        }
        /// <summary>
        /// Creates a domain with a specific id, name and description.
        /// </summary>
        public GenericConfigurationDomain(string domainId, string name, string description)
            : base(new ConfigurationDomainInfo() { DomainId = domainId, DomainName = name, DomainDescription = description })
        {
        }
   
    }
}

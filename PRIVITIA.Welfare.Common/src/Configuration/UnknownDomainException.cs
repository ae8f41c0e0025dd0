using System;

namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// Thrown when a configuration domain id names no domain of the meta service.
    /// </summary>
    public class UnknownDomainException : ConfigurationException
    {
        public UnknownDomainException(string domainId)
            : base("Unknown domain: " + domainId)
        {
            DomainId = domainId;
        }

        public string DomainId { get; private set; }
    }
}

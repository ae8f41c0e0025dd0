/*
 * Wraps the system network settings behind IIPGlobalProperties so the host name, domain and
 * unicast addresses can be mocked. The system object is fetched once in the constructor, and every
 * member reads from that one instance.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    using System.Net.NetworkInformation;

    /// <summary>
    /// A wrapper around <see cref="System.Net.NetworkInformation.IPGlobalProperties"/> for testability (mock).
    /// </summary>
    public class IPGlobalProperties : IIPGlobalProperties
    {
        /// <summary>
        /// Fully qualified because this class is also named IPGlobalProperties, and the short name
        /// would otherwise refer to the class itself inside this namespace.
        /// </summary>
        private readonly System.Net.NetworkInformation.IPGlobalProperties _ipGlobalProperties;

        /// <summary>
        /// Initializes a new instance of the <see cref="IPGlobalProperties" /> class.
        /// </summary>
        public IPGlobalProperties()
        {
            _ipGlobalProperties = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();
        }

        /// <summary>
        /// See <see cref="System.Net.NetworkInformation.IPGlobalProperties.HostName"/>.
        /// </summary>
        public string HostName => _ipGlobalProperties.HostName;

        /// <summary>
        /// See <see cref="System.Net.NetworkInformation.IPGlobalProperties.DomainName"/>.
        /// </summary>
        public string DomainName => _ipGlobalProperties.DomainName;

        /// <summary>
        /// See <see cref="System.Net.NetworkInformation.IPGlobalProperties.GetUnicastAddresses"/>
        /// </summary>
        /// <returns>The unicast address information.</returns>
        public UnicastIPAddressInformationCollection GetUnicastAddresses()
        {
            // Each call is forwarded to the object captured at construction; no result is cached
            // here.
            return _ipGlobalProperties.GetUnicastAddresses();
        }
    }
}

/*
 * Builds the same lowercase host name as EnvironmentUtil.Hostname, but from an IIPGlobalProperties
 * so that a test double can supply the host and domain.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    using System.Net.NetworkInformation;

    /// <summary>
    /// Provides extension functions for <see cref="IIPGlobalProperties" />.
    /// </summary>
    public static class IIPGlobalPropertiesExtensions
    {
        /// <summary>
        ///     Gets the FQDN of the specified <see cref="IIPGlobalProperties" />.
        /// </summary>
        /// <param name="ipGlobalProperties">The <see cref="IIPGlobalProperties" /> instance that is extended.</param>
        /// <returns>The FQDN.</returns>
        public static string GetFqdn(this IIPGlobalProperties ipGlobalProperties)
        {
            // Example: host "HOST1" and domain "LAN" give "host1.lan". A null or empty domain
            // gives just "host1".
            return !string.IsNullOrEmpty(ipGlobalProperties.DomainName) ? $"{ipGlobalProperties.HostName}.{ipGlobalProperties.DomainName}".ToLower() : ipGlobalProperties.HostName.ToLower();
        }
    }
}

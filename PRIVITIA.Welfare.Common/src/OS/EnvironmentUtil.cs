/*
 * Computes the machine's lowercase fully qualified host name from the network settings each time
 * the property is read.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    /// <summary>
    ///     Provides utilities to interact with operating system
    /// </summary>
    public static class EnvironmentUtil
    {
        /// <summary>
        /// Hostname of the machine
        /// </summary>
        public static string Hostname
        {
            get
            {
                // Get object with machine IP settings
                var ipGlobalProperties = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();
                // Example: host "HOST1" with domain "LAN" gives "host1.lan". With an empty domain,
                // only "host1" is returned.
                var hostName = ipGlobalProperties.HostName;
                var domainName = ipGlobalProperties.DomainName;

                // Return host name and domain name (FQDN)
                return (CommonExtensions.IsNullOrEmpty(domainName) ? hostName : hostName + "." + domainName).ToLower();
            }
        }
    }
}

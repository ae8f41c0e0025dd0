namespace PRIVITIA.Welfare.Common.OS
{
    using System.Net.NetworkInformation;

    /// <summary>
    /// Exposes the host name, domain name and unicast addresses using System.Net.NetworkInformation
    /// types.
    /// </summary>
    public interface IIPGlobalProperties
    {
        string HostName { get; }
        string DomainName { get; }
        UnicastIPAddressInformationCollection GetUnicastAddresses();
    }
}

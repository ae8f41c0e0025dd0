/*
 * A license read as an IConfigurationFile, adding read-only customer name, ids, license key, issue
 * time stamp and country strings.
 */
namespace WE.Deploy.Interfaces
{
    public interface ILicenseFile : IConfigurationFile
    {
        string CustomerName { get; }
        string LicenseKey { get; }
        string IssuedTimeStamp { get; }
        string CustomerGuid { get; }
        string CustomerId { get; }
        string StrippedCustomerId { get; }
        string Country { get; }
    }
}

namespace WE.Api.Client.Models
{
    /// <summary>
    /// A domain as the Control Center lists it: its meta and TSS domain ids, the services it signs in
    /// through and the customer it belongs to.
    /// </summary>
    public class Domain
    {
        public string DisplayName { get; set; }
        public string MetaDomain { get; set; }
        public string TssDomain { get; set; }
        public string IpServiceUri { get; set; }
        public string SecurityServer { get; set; }
        public string NameServer { get; set; }
        public string CustomerName { get; set; }
        public string CountryCode { get; set; }
    }
}

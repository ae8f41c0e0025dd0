/*
 * An SSL certificate binding that netsh manages: the ip:port, the certificate and the application
 * that made the binding.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    public class NetshSslCertificate
    {
        public string IpPort { get; set; }
        public string CertificateThumbprint { get; set; }
        public string ApplicationId { get; set; }
    }
}

/*
 * A certificate a web site can be bound to, as listed for choice: the machine certificate, or none
 * (shown with the resource text "NoCertificate").
 */
using System.Security.Cryptography.X509Certificates;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models
{
    public class SiteCertificate
    {
        private readonly IResourceHandler _resourceHandler;

        public SiteCertificate(IResourceHandler resourceHandler, X509Certificate2 certificate)
        {
            _resourceHandler = resourceHandler;
            Certificate = certificate;
        }

        public X509Certificate2 Certificate { get; }

        public string Thumbprint => Certificate?.Thumbprint ?? string.Empty;

        public string DisplayName => Certificate == null
            ? _resourceHandler.GetString("NoCertificate")
            : Certificate.GetNameInfo(X509NameType.SimpleName, false) + " (" + Certificate.NotAfter.ToShortDateString() + ")";
    }
}

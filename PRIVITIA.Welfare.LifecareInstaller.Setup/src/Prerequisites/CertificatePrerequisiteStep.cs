/*
 * Opens the local machine's personal certificate store read-only and checks each of the two
 * thumbprint parameters set for this server. It adds an instruction when no certificate with that
 * thumbprint is found or when the certificate has expired. The step is valid only when no
 * instruction was added, so a parameter that is not set is not checked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    /// <summary>
    /// Checks that the certificates the parameters name by thumbprint (for the services and the default web
    /// site) are in the local machine's personal store and still valid.
    /// </summary>
    public class CertificatePrerequisiteStep : BasePrerequisiteStep
    {
        private static readonly string[] ThumbprintKeys = { "CertificateThumbprintForServices", "CertificateThumbprintForDefaultWebSite" };

        private readonly IInstallationParameters _parameters;

        public CertificatePrerequisiteStep(IInstallationParameters parameters)
        {
            _parameters = parameters;
        }

        public override string Name => "Certificate validation.";

        public override IEnumerable<string> Dependencies => new List<string> { "The configured certificates are required to be installed in the local machine store" };

        protected override PrerequisiteStepStatus OnValidate()
        {
            InstructionList.Clear();
            var server = _parameters.GetThisServer();

            using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadOnly);
                foreach (var key in ThumbprintKeys)
                {
                    // Spaces are removed, so a thumbprint pasted in groups such as "AB CD EF" is
                    // searched as "ABCDEF"; an empty or missing value skips the key.
                    var thumbprint = _parameters.GetHostValueWithGlobalFallback(server, key)?.Replace(" ", string.Empty);
                    if (string.IsNullOrEmpty(thumbprint))
                    {
                        continue;
                    }

                    // validOnly is false, so the certificate is found whether or not its chain
                    // validates; only its expiry date is checked below.
                    var certificate = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false).OfType<X509Certificate2>().FirstOrDefault();
                    if (certificate == null)
                    {
                        InstructionList.Add($"The certificate {thumbprint} ({key}) is not installed in the local machine store.");
                    }
                    else if (certificate.NotAfter < System.DateTime.Now)
                    {
                        InstructionList.Add($"The certificate {thumbprint} ({key}) expired {certificate.NotAfter:yyyy-MM-dd}.");
                    }
                }
            }

            return InstructionList.Any() ? PrerequisiteStepStatus.Invalid : PrerequisiteStepStatus.Valid;
        }
    }
}

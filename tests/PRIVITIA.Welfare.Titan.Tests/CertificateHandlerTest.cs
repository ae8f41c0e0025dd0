/*
 * Makes throwaway self-signed certificates with the openssl command line and checks that
 * CertificateHandler finds one in the current user's personal store by its subject serial number.
 * MakeCertificate is internal static so the picker test can reuse it. The store test adds two
 * certificates from the same issuer, one with each kind of serial number, and removes them in a
 * finally block so the store is left as it was.
 */
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Titan.Security;

namespace PRIVITIA.Welfare.Titan.Tests
{
    [TestClass]
    public class CertificateHandlerTest
    {
        // A card certificate made with openssl: issuer CN and subject serial number as given.
        internal static X509Certificate2 MakeCertificate(string issuerCn, string serialNumber)
        {
            // The DER certificate goes to the temp file, and the key goes next to it with a ".key"
            // suffix; both are deleted after use.
            var file = Path.GetTempFileName();
            var openssl = Process.Start(new ProcessStartInfo("openssl",
                "req -x509 -newkey rsa:2048 -nodes -days 2 -outform DER -subj \"/CN=" + issuerCn + "/serialNumber=" + serialNumber +
                "\" -addext keyUsage=critical,digitalSignature -keyout " + file + ".key -out " + file)
                { UseShellExecute = false, RedirectStandardError = true });
            // Reading stderr to its end before WaitForExit keeps openssl from blocking on a full
            // pipe.
            openssl.StandardError.ReadToEnd();
            openssl.WaitForExit();
            // The bytes are loaded into memory first so the file can be deleted at once.
            var cert = new X509Certificate2(File.ReadAllBytes(file));
            File.Delete(file);
            File.Delete(file + ".key");
            return cert;
        }

        [TestMethod]
        public void IsCertificateInStore_FindsSithsCardWithPersonalHsaId()
        {
            // "MY" is the personal certificate store; it needs ReadWrite to add and remove the
            // test certificates.
            var store = new X509Store("MY", StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            var card = MakeCertificate("TEST SITHS e-id Person ID 3 CA", "SE2321000016-7T5X");
            // This second certificate has a serial number that is not in the id form, and the
            // handler is expected not to find it.
            var noHsaId = MakeCertificate("TEST SITHS e-id Person ID 3 CA", "197001011234");
            try
            {
                store.Add(card);
                store.Add(noHsaId);
                var handler = new CertificateHandler();
                Assert.IsTrue(handler.IsCertificateInStore("SE2321000016-7T5X"));
                Assert.IsFalse(handler.IsCertificateInStore("197001011234"));
            }
            finally
            {
                // Both certificates are removed even when an assertion fails, so later runs start
                // from the same store.
                store.Remove(card);
                store.Remove(noHsaId);
                store.Close();
            }
        }
    }
}

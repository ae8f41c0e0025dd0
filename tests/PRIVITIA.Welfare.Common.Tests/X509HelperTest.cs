/*
 * Builds a throwaway certificate authority with the openssl command line in a fresh temporary
 * folder. It issues two certificates under it, revokes one and produces a DER revocation list. It
 * then checks that X509Helper.AssertValid accepts the unrevoked certificate and rejects the
 * revoked one with an Exception whose message contains "Revoked". OpenSsl runs each command in
 * that folder and fails the test on any nonzero exit code. The store entry, the copied list and
 * the folder are all removed in the finally block, even when an assertion fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Security;

namespace PRIVITIA.Welfare.Common.Tests
{
    /// <summary>
    /// X509Helper checks certificates of a test CA made with openssl: the CA is put among the current user's
    /// trusted roots and its revocation list among the current user's CA certificates (under Mono the folders
    /// Trust and CA of ~/.config/.mono/certs, where Mono reads the *.crl files), and both are taken away after.
    /// </summary>
    [TestClass]
    public class X509HelperTest
    {
        /// <summary>
        /// openssl ca configuration whose paths are relative to the working folder that OpenSsl
        /// passes. The policy accepts any common name, and the three extension sections set the key
        /// usages and key identifiers of the CA, the issued certificates and the revocation list.
        /// </summary>
        const string CaConfig = @"[ca]
default_ca = test_ca
[test_ca]
dir = .
database = index.txt
new_certs_dir = .
serial = serial
crlnumber = crlnumber
default_md = sha256
default_days = 30
default_crl_days = 30
policy = any
crl_extensions = crl_ext
[any]
commonName = supplied
[ca_ext]
basicConstraints = critical,CA:true
keyUsage = critical,keyCertSign,cRLSign
subjectKeyIdentifier = hash
[card_ext]
basicConstraints = CA:false
keyUsage = critical,digitalSignature
authorityKeyIdentifier = keyid
[crl_ext]
authorityKeyIdentifier = keyid:always
";

        static void OpenSsl(string folder, string arguments)
        {
            // Only standard error is redirected, and it is read to the end before WaitForExit, so
            // a full error pipe cannot leave both processes waiting. The captured text becomes the
            // assertion message when the exit code is not 0.
            var openssl = Process.Start(new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true, WorkingDirectory = folder });
            string error = openssl.StandardError.ReadToEnd();
            openssl.WaitForExit();
            Assert.AreEqual(0, openssl.ExitCode, arguments + ": " + error);
        }

        static X509Certificate2 IssueCard(string folder, string name)
        {
            // openssl's two-digit-year UTC form ending in Z. Starting a day back keeps the new
            // certificate inside its validity period when it is checked right after it is issued.
            string start = DateTime.UtcNow.AddDays(-1).ToString("yyMMddHHmmss") + "Z";
            OpenSsl(folder, "req -newkey rsa:2048 -nodes -subj /CN=" + name + " -keyout " + name + ".key -out " + name + ".csr");
            OpenSsl(folder, "ca -batch -config ca.cnf -cert ca.pem -keyfile ca.key -extensions card_ext -startdate " + start + " -in " + name + ".csr -out " + name + ".pem");
            return new X509Certificate2(Path.Combine(folder, name + ".pem"));
        }

        [TestMethod]
        public void ACardThatItsIssuerRevokedIsNotValid()
        {
            string folder = Path.Combine(Path.GetTempPath(), "x509test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "ca.cnf"), CaConfig);
            File.WriteAllText(Path.Combine(folder, "index.txt"), "");
            // index.txt, serial and crlnumber are the database files that the configuration names.
            // openssl ca needs them to exist, and serial and crlnumber must hold a starting hex
            // number.
            File.WriteAllText(Path.Combine(folder, "serial"), "1000\n");
            File.WriteAllText(Path.Combine(folder, "crlnumber"), "1000\n");
            // A unique subject per run keeps this CA apart from any other with the same name in
            // the user's root store. AssertValid is given the same "CN=..." name as the expected
            // issuer.
            string ca = "X509HelperTest CA " + Guid.NewGuid().ToString("N");
            OpenSsl(folder, "req -x509 -newkey rsa:2048 -nodes -days 30 -subj \"/CN=" + ca + "\" -config ca.cnf -extensions ca_ext -keyout ca.key -out ca.pem");
            var caCertificate = new X509Certificate2(Path.Combine(folder, "ca.pem"));
            X509Certificate2 valid = IssueCard(folder, "valid");
            X509Certificate2 revoked = IssueCard(folder, "revoked");
            // Revoking records the certificate in index.txt. The following gencrl builds the
            // signed list from that file, so the order of the two commands matters.
            OpenSsl(folder, "ca -config ca.cnf -cert ca.pem -keyfile ca.key -revoke revoked.pem");
            OpenSsl(folder, "ca -config ca.cnf -cert ca.pem -keyfile ca.key -gencrl -out ca.crl.pem");
            // Converts the list to DER, the form that is copied into the CA folder below.
            OpenSsl(folder, "crl -in ca.crl.pem -outform DER -out ca.crl");

            // The file is named after the CA thumbprint and ends in .crl.
            string crl = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "certs", "CA", caCertificate.Thumbprint + ".crl");
            var roots = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            roots.Open(OpenFlags.ReadWrite);
            try
            {
                roots.Add(caCertificate);
                Directory.CreateDirectory(Path.GetDirectoryName(crl));
                File.Copy(Path.Combine(folder, "ca.crl"), crl, true);

                new X509Helper(valid).AssertValid("CN=" + ca);
                // ThrowsExactly requires the type Exception itself, not a subclass.
                var error = Assert.ThrowsExactly<Exception>(() => new X509Helper(revoked).AssertValid("CN=" + ca));
                StringAssert.Contains(error.Message, "Revoked");
            }
            finally
            {
                roots.Remove(caCertificate);
                roots.Close();
                File.Delete(crl);
                Directory.Delete(folder, true);
            }
        }
    }
}

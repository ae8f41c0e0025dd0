/*
 * Checks that the CertFinder program reports exactly one more compatible smartcard after a
 * certificate from an accepted issuer joins the current user's personal store. RunCount runs the
 * program in-process and reads the count from its console output. MakeCertificate shells out to
 * openssl to build self-signed certificates. The test changes the real user store, so the finally
 * block removes both certificates whatever the outcome.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace CertFinder.Tests
{
    [TestClass]
    public class ProgramTest
    {
        /// <summary>
        /// Console.Out is process-wide, so it is restored even when the entry point throws. The
        /// count is parsed after the last occurrence of the prefix, which must match the program's
        /// text exactly.
        /// </summary>
        private static int RunCount()
        {
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(output);
            try
            {
                var entry = System.Reflection.Assembly.Load("CertFinder").EntryPoint;
                entry.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(stdout);
            }
            var text = output.ToString();
            const string prefix = "Number of compatable smartcards found = ";
            var at = text.LastIndexOf(prefix, StringComparison.Ordinal);
            Assert.IsTrue(at >= 0, text);
            return int.Parse(text.Substring(at + prefix.Length).Trim());
        }

        private static X509Certificate2 MakeCertificate(string issuerCn)
        {
            var file = Path.GetTempFileName();
            var keyFile = file + ".key";
            // The certificate is self-signed, so its issuer and subject are both the given CN.
            var openssl = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("openssl",
                "req -x509 -newkey rsa:2048 -nodes -days 2 -outform DER -subj \"/CN=" + issuerCn + "\" -addext keyUsage=critical,digitalSignature -keyout " + keyFile + " -out " + file) { UseShellExecute = false, RedirectStandardError = true });
            // Standard error is redirected, so it is drained before waiting; otherwise openssl
            // could block on a full pipe.
            openssl.StandardError.ReadToEnd();
            openssl.WaitForExit();
            var cert = new X509Certificate2(File.ReadAllBytes(file));
            File.Delete(file);
            File.Delete(keyFile);
            return cert;
        }

        [TestMethod]
        public void CountsOnlyCertificatesOfAcceptedIssuers()
        {
            var store = new X509Store("MY", StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            var accepted = MakeCertificate("DVV Test Card CA");
            var other = MakeCertificate("Some Other CA");
            try
            {
                store.Add(other);
                // The baseline is taken with the other issuer's certificate already present, so
                // the expected rise of one comes from the accepted certificate alone.
                var before = RunCount();
                store.Add(accepted);
                Assert.AreEqual(before + 1, RunCount());
            }
            finally
            {
                store.Remove(accepted);
                store.Remove(other);
                store.Close();
            }
        }
    }
}

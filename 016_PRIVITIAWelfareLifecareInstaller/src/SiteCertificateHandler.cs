using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui
{
    public static class SiteCertificateHandler
    {
        public const StoreName SiteCertificateStoreName = StoreName.My;
        public const StoreLocation SiteCertificateStoreLocation = StoreLocation.LocalMachine;

        public static IEnumerable<SiteCertificate> GetSiteCertificates(IResourceHandler resourceHandler, bool addEmptyCertificate = true)
        {
            var siteCertificates = new List<SiteCertificate>();
            if (addEmptyCertificate)
            {
                siteCertificates.Add(new SiteCertificate(resourceHandler, null));
            }

            var store = new X509Store(SiteCertificateStoreName, SiteCertificateStoreLocation);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                var certificates = store.Certificates
                    .Cast<X509Certificate2>()
                    .Where(cert => cert.HasPrivateKey && !string.IsNullOrWhiteSpace(cert.Subject));

                foreach (var certificate in certificates)
                {
                    siteCertificates.Add(new SiteCertificate(resourceHandler, certificate));
                }

            }
            finally
            {
                store.Close();
            }

            return siteCertificates;

        }

        public static List<string> GetValidDnsNames(string siteCertificateThumbprint)
        {
            var dnsNames = new List<string>();

            var store = new X509Store(SiteCertificateStoreName, SiteCertificateStoreLocation);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                var certificates = store.Certificates.Find(X509FindType.FindByThumbprint, siteCertificateThumbprint, false);
                if (certificates.Count <= 0)
                {
                    return new List<string>();
                }
                var cert = certificates[0];

                // Add one valid DNS name.
                var commonName = cert.GetNameInfo(X509NameType.SimpleName, false);
                if (!string.IsNullOrWhiteSpace(commonName))
                {
                    dnsNames.Add(commonName);
                }

                var extEnum = cert.Extensions.GetEnumerator();
                while (extEnum.MoveNext())
                {
                    var ex = extEnum.Current;
                    var asnData = new AsnEncodedData(ex.Oid, ex.RawData);
                    if (asnData.Oid.Value.Equals("2.5.29.17")) // NID_subject_alt_name
                    {
                        var reader = new StringReader(asnData.Format(true));
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            var matches = Regex.Match(line, "^DNS Name=(.*)").Groups;
                            if (matches.Count > 0 && !string.IsNullOrEmpty(matches[1].Value))
                            {
                                dnsNames.Add(matches[1].Value);
                            }
                        }
                    }
                }
            }
            finally
            {
                store.Close();
            }
            return dnsNames;
        }

        public static void ShowDetails(string siteCertificateThumbprint)
        {
            var store = new X509Store(SiteCertificateStoreName, SiteCertificateStoreLocation);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                var certificates = store.Certificates.Find(X509FindType.FindByThumbprint, siteCertificateThumbprint, false);
                if (certificates.Count <= 0)
                {
                    return;
                }
                X509Certificate2UI.DisplayCertificate(certificates[0]);
            }
            finally
            {
                store.Close();
            }
        }

        public static string HasSubjectAlternativeName(string siteCertificateThumbprint)
        {
            string info = "The selected certificate is missing subject alternative name (SAN)";
            if (siteCertificateThumbprint.IsNullOrEmpty())
            {
                info = "";
            }
            else
            {

                X509Store store = new X509Store(SiteCertificateStoreName, SiteCertificateStoreLocation);
                store.Open(OpenFlags.ReadOnly);
                try
                {
                    X509Certificate2Collection certCollection = store.Certificates.Find(X509FindType.FindByThumbprint, siteCertificateThumbprint, false);
                    if (certCollection.Count > 0)
                    {
                        X509Certificate2 cert = certCollection[0];
                        X509ExtensionEnumerator extEnum = cert.Extensions.GetEnumerator();
                        while (extEnum.MoveNext())
                        {
                            X509Extension ex = extEnum.Current;
                            AsnEncodedData asnData = new AsnEncodedData(ex.Oid, ex.RawData);
                            if (asnData.Oid.Value.Equals("2.5.29.17"))   //NID_subject_alt_name)
                            {
                                StringReader reader = new StringReader(asnData.Format(true));
                                string line;
                                while ((line = reader.ReadLine()) != null)
                                {
                                    GroupCollection matches = Regex.Match(line, "^DNS Name=(.*)").Groups;
                                    if (matches.Count > 0 && !string.IsNullOrEmpty(matches[1].Value))
                                    {
                                        info = "";
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    store.Close();
                }
            }

            return info;
        }

        public static bool ValidateSubjectCommonNames(IEnumerable<string> dnsNames, string hostName)
        {
            return dnsNames.Any(d => IsWildcardMatch(hostName, d));
        }

        private static bool IsWildcardMatch(string text, string pattern)
        {
            var converted2regex = pattern.Replace(@"\", @"\\");
            converted2regex = converted2regex.Replace(@".", @"\.");
            converted2regex = converted2regex.Replace(@"?", @".");
            converted2regex = converted2regex.Replace(@"*", @"([^.]+)");
            converted2regex = converted2regex.Replace(@" ", @"\s");
            converted2regex = @"^(" + converted2regex + @")$";
            var regExPattern = new Regex(converted2regex, RegexOptions.IgnoreCase, TimeSpan.FromSeconds(10));
            return regExPattern.IsMatch(text);
        }
    }
}

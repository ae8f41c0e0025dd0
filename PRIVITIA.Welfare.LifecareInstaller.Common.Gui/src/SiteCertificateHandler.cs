/*
 * Works with the certificates in the local machine's personal store that the installer can offer
 * as site certificates. GetSiteCertificates lists those that have a private key and a subject,
 * optionally headed by an empty choice. The other public methods look up a certificate by
 * thumbprint and read its names. The subject alternative name extension is parsed by a small DER
 * reader that keeps only dNSName entries, and ValidateSubjectCommonNames matches a host name
 * against such names with single-label wildcards. Each method that reads the store opens it
 * read-only and closes it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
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
                // A SiteCertificate with a null certificate stands for the empty choice and comes
                // first in the list.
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
                // Passing false means certificates that fail validation are not filtered out, so
                // expired or untrusted ones are found too.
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

                // Every SAN extension is parsed, and its DNS names follow the common name in the
                // result; a name present in both places appears twice.
                var extEnum = cert.Extensions.GetEnumerator();
                while (extEnum.MoveNext())
                {
                    var ex = extEnum.Current;
                    var asnData = new AsnEncodedData(ex.Oid, ex.RawData);
                    if (asnData.Oid.Value.Equals("2.5.29.17")) // NID_subject_alt_name
                    {
                        dnsNames.AddRange(GetSanDnsNames(asnData.RawData));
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

        /// <summary>
        /// Returns a message rather than a bool. The message is empty when no thumbprint is given
        /// or when the certificate has at least one SAN DNS name; otherwise it is the fixed text,
        /// which also covers a thumbprint not found in the store.
        /// </summary>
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
                                if (GetSanDnsNames(asnData.RawData).Count > 0)
                                {
                                    info = "";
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
            // True when any one name matches; an empty list gives false.
            return dnsNames.Any(d => IsWildcardMatch(hostName, d));
        }

        private static bool IsWildcardMatch(string text, string pattern)
        {
            // Backslashes are doubled first, so the escapes added by the later replacements are
            // not doubled themselves.
            var converted2regex = pattern.Replace(@"\", @"\\");
            converted2regex = converted2regex.Replace(@".", @"\.");
            converted2regex = converted2regex.Replace(@"?", @".");
            converted2regex = converted2regex.Replace(@"*", @"([^.]+)");
            converted2regex = converted2regex.Replace(@" ", @"\s");
            converted2regex = @"^(" + converted2regex + @")$";
            // The ten-second timeout makes IsMatch throw RegexMatchTimeoutException rather than
            // keep running.
            var regExPattern = new Regex(converted2regex, RegexOptions.IgnoreCase, TimeSpan.FromSeconds(10));
            return regExPattern.IsMatch(text);
        }

        /// <summary>
        /// Reads the SAN value as DER: an outer SEQUENCE (tag 0x30) of GeneralName entries, each
        /// made of a tag, a length and its bytes. Entries with tag 0x82, the context-specific [2]
        /// dNSName, are decoded as ASCII, and all other entries are skipped by their length.
        /// Parsing stops at the end of the sequence, at the end of the data, or at a length that
        /// can't be read or runs past the buffer, and the names found so far are kept.
        /// </summary>
        private static List<string> GetSanDnsNames(byte[] data)
        {
            var names = new List<string>();
            var pos = 0;
            if (data == null || data.Length < 2 || data[pos++] != 0x30)
            {
                return names;
            }
            // If the outer length can't be read, ReadDerLength returns -1 and end lands before
            // pos, so the loop never runs.
            var end = ReadDerLength(data, ref pos) + pos;
            while (pos < end && pos < data.Length)
            {
                var tag = data[pos++];
                var length = ReadDerLength(data, ref pos);
                if (length < 0 || pos + length > data.Length)
                {
                    break;
                }
                if (tag == 0x82 && length > 0) // dNSName
                {
                    names.Add(Encoding.ASCII.GetString(data, pos, length));
                }
                pos += length;
            }
            return names;
        }

        /// <summary>
        /// Reads a DER length at pos and moves pos past it. A first byte below 0x80 is the length
        /// itself; otherwise its low seven bits give the number of big-endian length bytes that
        /// follow, so 0x82 0x01 0x2C gives 300. Returns -1 at the end of the data, for the
        /// indefinite form (count 0), for more than three length bytes, or when those bytes run
        /// past the buffer.
        /// </summary>
        private static int ReadDerLength(byte[] data, ref int pos)
        {
            if (pos >= data.Length)
            {
                return -1;
            }
            int first = data[pos++];
            if (first < 0x80)
            {
                return first;
            }
            var count = first & 0x7F;
            if (count == 0 || count > 3 || pos + count > data.Length)
            {
                return -1;
            }
            var length = 0;
            for (var i = 0; i < count; i++)
            {
                length = (length << 8) | data[pos++];
            }
            return length;
        }
    }
}

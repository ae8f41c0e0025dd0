/*
 * Finds signing certificates in the current user's certificate store whose issuer CN starts with a
 * known smart-card prefix and whose key usage matches, then uses them to sign, verify and build
 * login tokens. GetAllCertificates gathers candidates for each prefix, and GetCertificate picks
 * one of them by subject serial number. GetSpecificAuthenticatedUserInfo returns a token of the
 * form "base64(signature over serial number).base64(serialized certificate)", and
 * VerifyAuthenticatedUserInfo and GetCertificateType parse that same shape. RSA or ECDsa handling
 * is chosen by the public key algorithm OID, and any other algorithm yields false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;

namespace CertFinder
{
    internal class CertificateHandler
    {
        /// <summary>
        /// Public-key algorithm OIDs compared with PublicKey.Oid.Value to choose between the RSA
        /// and ECDsa code paths.
        /// </summary>
        private const string strRSAOIDValue = "1.2.840.113549.1.1.1";
        private const string strECDsaOIDValue = "1.2.840.10045.2.1";

        /// <summary>
        /// Keys are the type names returned by GetCertificateType. Values are prefixes matched with
        /// StartsWith against the issuer CN, both when loading from the store and when classifying
        /// a token.
        /// </summary>
        private static readonly Dictionary<string, string> SmartCardTypes = new Dictionary<string, string>
        {
            { "SITHS", "SITHS" },
            { "TEST SITHS", "TEST SITHS" },
            { "VRK", "VRK" },
            { "EFOS", "Swedish Public Sector HSA Person" },
            { "DVV", "DVV" }
        };

        /// <summary>
        /// True when at least one certificate in the store passes the digital-signature filters of
        /// GetAllCertificates.
        /// </summary>
        public bool IsSmartCardInserted()
        {
            return GetAllCertificates(X509KeyUsageFlags.DigitalSignature).Count > 0;
        }

        /// <summary>
        /// Counts the certificates that pass the same filters as IsSmartCardInserted, not the cards
        /// themselves.
        /// </summary>
        public int CountSmartCardInserted()
        {
            return GetAllCertificates(X509KeyUsageFlags.DigitalSignature).Count;
        }

        /// <summary>
        /// Signs the ASCII bytes of data with SHA-256 using the certificate's RSA private key.
        /// Returns true on success; otherwise it throws and leaves signature null.
        /// </summary>
        public bool SignDataRSA(string data, out byte[] signature, X509Certificate2 cert)
        {
            if (cert == null)
            {
                signature = null;
                throw new Exception("No signing certificate found");
            }
            // The cast needs the private key to be an RSACryptoServiceProvider, and any other key
            // type throws InvalidCastException before the try block.
            var privKey = (RSACryptoServiceProvider)cert.PrivateKey;

            try
            {
                signature = privKey.SignData(Encoding.ASCII.GetBytes(data), SHA256.Create());
            }
            catch (Exception)
            {
                signature = null;
                throw;
            }
            return true;
        }

        /// <summary>
        /// ECDsa counterpart of SignDataRSA, which signs the same ASCII bytes with SHA-256.
        /// </summary>
        public bool SignDataECDsa(string data, out byte[] signature, X509Certificate2 cert)
        {
            if (cert == null)
            {
                signature = null;
                throw new Exception("No signing certificate found");
            }
            var privKey = cert.GetECDsaPrivateKey();

            try
            {
                signature = privKey.SignData(Encoding.ASCII.GetBytes(data), HashAlgorithmName.SHA256);
            }
            catch (Exception)
            {
                signature = null;
                throw;
            }
            return true;
        }

        /// <summary>
        /// Returns false without looking at the signature when X509Certificate2.Verify rejects the
        /// certificate. Otherwise it checks an SHA-256 RSA signature over the ASCII bytes of data.
        /// </summary>
        public bool VerifyDataRSA(string data, byte[] signature, X509Certificate2 cert)
        {
            if (!cert.Verify())
                return false;

            var pubKey = (RSACryptoServiceProvider)cert.PublicKey.Key;
            return pubKey.VerifyData(Encoding.ASCII.GetBytes(data), SHA256.Create(), signature);
        }

        /// <summary>
        /// Same as VerifyDataRSA, but it uses the certificate's ECDsa public key.
        /// </summary>
        public bool VerifyDataECDsa(string data, byte[] signature, X509Certificate2 cert)
        {
            if (!cert.Verify())
                return false;

            var pubKey = cert.GetECDsaPublicKey();
            return pubKey.VerifyData(Encoding.ASCII.GetBytes(data), signature, HashAlgorithmName.SHA256);
        }

        /// <summary>
        /// Reads the certificate half of a "signature.certificate" token, takes its issuer CN and
        /// maps it to a key of SmartCardTypes. Returns false with type null when no prefix matches.
        /// The signature half is not checked here.
        /// </summary>
        public bool GetCertificateType(string signCert, out string type)
        {
            if (signCert == null) throw new Exception("Null argument SignCert not allowed");

            var signParts = signCert.Split('.');
            // Base64 never contains '.', so a well-formed token splits into exactly two parts, and
            // any other count is rejected.
            if (signParts.Length != 2) throw new Exception("SignCert malformatted. Is a certificate user trying to do a normal tss login?");

            var signatureCertificate = new X509Certificate2();
            try
            {
                signatureCertificate.Import(Convert.FromBase64String(signParts[1]));
            }
            catch (Exception e)
            {
                throw new Exception("Unable to import certificate for certificate user. " + e.Message);
            }

            var issuer = signatureCertificate.Issuer.GetPart("CN", 0);
            type = GetTypeFromIssuer(issuer);
            return !string.IsNullOrWhiteSpace(type);
        }

        /// <summary>
        /// Returns the key of the first entry whose value starts the issuer CN, or null, because
        /// FirstOrDefault yields a default pair when nothing matches.
        /// </summary>
        private static string GetTypeFromIssuer(string issuer)
        {
            return SmartCardTypes.FirstOrDefault(i => issuer.StartsWith(i.Value)).Key;
        }

        /// <summary>
        /// Finds the store certificate whose subject SERIALNUMBER equals serialNumber, checks that
        /// its key pair works, then picks the signing path by key algorithm. Throws when no
        /// certificate matches, and returns false when the key check fails.
        /// </summary>
        public bool GetSpecificAuthenticatedUserInfo(string serialNumber,  out string signCert)
        {
            var ret = false;

            //Retrieve the certificates
            var certificate = GetCertificate(serialNumber, X509KeyUsageFlags.DigitalSignature);
            serialNumber = null;
            signCert = null;

            if (certificate == null)
                throw new Exception("No certificate found");

            //Identify the user
            if (!AuthenticateUser(certificate))
                return false;

            // An algorithm other than RSA or ECDsa leaves ret false and signCert null.
            switch (certificate.PublicKey.Oid.Value)
            {
                case strRSAOIDValue:
                    ret = GetSpecificAuthenticatedUserInfoRsa(serialNumber, out signCert, certificate);
                    break;
                case strECDsaOIDValue:
                    ret = GetSpecificAuthenticatedUserInfoECDsa(serialNumber, out signCert, certificate);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// After a successful chain build, signs the certificate's own subject serial number and
        /// joins the base64 signature and the base64 serialized certificate with a dot. A failed
        /// chain build throws with the numbered statuses from Verify.
        /// </summary>
        private bool GetSpecificAuthenticatedUserInfoRsa(string serialNumber,  out string signCert, X509Certificate2 cert)
        {
            string err;
            if (Verify(cert, out err))
            {
                try
                {
                    // The signed value is taken from the certificate rather than the parameter, so
                    // the token's signature matches the certificate it carries.
                    serialNumber = GetSerialNumber(cert);
                    var privKey = (RSACryptoServiceProvider)cert.PrivateKey;
                    var signature = privKey.SignData(Encoding.ASCII.GetBytes(serialNumber), SHA256.Create());
                    var serializedCert = cert.Export(X509ContentType.SerializedCert);

                    signCert = Convert.ToBase64String(signature) + "." + Convert.ToBase64String(serializedCert);
                    return true;
                }
                catch (Exception)
                {
                    signCert = null;
                    throw;
                }
            }
            else
            {
                var sb = new StringBuilder("Not able to Verify certificate for " + serialNumber + "\r\n");
                sb.Append(err);
                throw new Exception(sb.ToString());
            }
        }

        /// <summary>
        /// ECDsa counterpart of GetSpecificAuthenticatedUserInfoRsa, producing a token of the same
        /// shape.
        /// </summary>
        private bool GetSpecificAuthenticatedUserInfoECDsa(string serialNumber,  out string signCert, X509Certificate2 cert)
        {
            string err;
            if (Verify(cert, out err))
            {
                try
                {
                    serialNumber = GetSerialNumber(cert);
                    var privKey = cert.GetECDsaPrivateKey();
                    var signature = privKey.SignData(Encoding.ASCII.GetBytes(serialNumber), HashAlgorithmName.SHA256);
                    var serializedCert = cert.Export(X509ContentType.SerializedCert);

                    signCert = Convert.ToBase64String(signature) + "." + Convert.ToBase64String(serializedCert);
                    return true;
                }
                catch (Exception)
                {
                    signCert = null;
                    throw;
                }
            }
            else
            {
                var sb = new StringBuilder("Not able to Verify certificate for " + serialNumber + "\r\n");
                sb.Append(err);
                throw new Exception(sb.ToString());
            }
        }

        /// <summary>
        /// True when any certificate passing GetAllCertificates has this subject serial number.
        /// </summary>
        public bool IsCertificateInStore(string serialNumber)
        {
            return GetAllCertificates(X509KeyUsageFlags.DigitalSignature).Cast<X509Certificate2>().Any(
                certificate => GetSerialNumber(certificate).Equals(serialNumber));
        }

        /// <summary>
        /// Checks a token: imports the embedded certificate, requires its chain to build, verifies
        /// the signature over serialNumber with the certificate's public key, then requires the
        /// certificate's own serial number to equal serialNumber. A mismatch throws even when the
        /// signature is valid, and an unsupported key algorithm returns false.
        /// </summary>
        public bool VerifyAuthenticatedUserInfo(string serialNumber,  string signCert)
        {
            var ret = false;

            if (serialNumber == null || signCert == null) throw new Exception("Null argument SerialNumber or SignCert not allowed");

            var signParts = signCert.Split('.');
            if (signParts.Length != 2) throw new Exception("SignCert malformatted. Is a certificate user trying to do a normal tss login?");

            var signatureCertificate = new X509Certificate2();
            try
            {
                signatureCertificate.Import(Convert.FromBase64String(signParts[1]));
            }
            catch (Exception e)
            {
                throw new Exception("Unable to import certificate for certificate user. Is a certificate user trying to do a normal tss login? " + e.Message);
            }

            string err;
            if (!Verify(signatureCertificate, out err))
            {
                var sb = new StringBuilder("Not able to Verify certificate for " + serialNumber + "\r\n");
                sb.Append(err);
                throw new Exception(sb.ToString());
            }

            switch (signatureCertificate.PublicKey.Oid.Value)
            {
                case strRSAOIDValue:
                    ret = ((RSACryptoServiceProvider)signatureCertificate.PublicKey.Key).VerifyData(Encoding.ASCII.GetBytes(serialNumber), SHA256.Create(),
                    Convert.FromBase64String(signParts[0]));
                    break;
                case strECDsaOIDValue:
                    ret = ECDsaCertificateExtensions.GetECDsaPublicKey(signatureCertificate).VerifyData(Encoding.ASCII.GetBytes(serialNumber), Convert.FromBase64String(signParts[0]), HashAlgorithmName.SHA256);
                    break;
            }

            if (!GetSerialNumber(signatureCertificate).Equals(serialNumber))
            {
                throw new Exception("SerialNumber parameter in (" + serialNumber + ") missmatches the certificate SerialNumber (" + GetSerialNumber(signatureCertificate) + ")");
            }
            return ret;
        }

        //This functions checks if an user authenticated with a smart card can encrypt and decrypt using the certificates and keys found in the smart card.
        private static bool AuthenticateUser(X509Certificate2 cert)
        {
            var ret = false;

            // Key algorithms other than RSA and ECDsa fall through and return false.
            switch (cert.PublicKey.Oid.Value)
            {
                case strRSAOIDValue:
                    ret = AuthenticateWithRSACertificate(cert);
                    break;
                case strECDsaOIDValue:
                    ret = AuthenticateWithECDsaCertificate(cert);
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Encrypts one byte with the public key and decrypts it with the private key, using PKCS#1
        /// v1.5 padding (fOAEP false). A failed operation throws, so reaching the return means both
        /// keys could be used.
        /// </summary>
        private static bool AuthenticateWithRSACertificate(X509Certificate2 cert)
        {
            var pubKey = (RSACryptoServiceProvider)cert.PublicKey.Key;
            var privKey = (RSACryptoServiceProvider)cert.PrivateKey;

            var msgBytes = Encoding.ASCII.GetBytes("A");
            var encMsgBytes = pubKey.Encrypt(msgBytes, false);
            privKey.Decrypt(encMsgBytes, false);

            return true;
        }

        /// <summary>
        /// Signs one ASCII byte with the private key and checks it with the public key. False means
        /// the signature did not verify against the certificate's public key.
        /// </summary>
        private static bool AuthenticateWithECDsaCertificate(X509Certificate2 cert)
        {
            var pubKey = cert.GetECDsaPublicKey();
            var privKey = cert.GetECDsaPrivateKey();

            var ret = false;
            var msgBytes = Encoding.ASCII.GetBytes("A");
            var signedMsgBytes = privKey.SignData(msgBytes, HashAlgorithmName.SHA256);
            if (pubKey.VerifyData(msgBytes, signedMsgBytes, HashAlgorithmName.SHA256))
            {
                ret = true;
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Returns the first SERIALNUMBER value in the subject, or null when the subject has none.
        /// </summary>
        private static string GetSerialNumber(X509Certificate2 cert)
        {
            //Get the serialnumber from the certificate subject
            return cert.Subject.GetPart("SERIALNUMBER", 0);
        }

        /// <summary>
        /// Builds the chain with online revocation checking. On failure, err holds one numbered
        /// line per chain status, e.g. "1. &lt;status text&gt;\r\n2. &lt;status text&gt;\r\n".
        /// </summary>
        private static bool Verify(X509Certificate2 cert, out string err)
        {
            var chain = new X509Chain { ChainPolicy = { RevocationMode = X509RevocationMode.Online } };
            var res = chain.Build(cert);
            err = null;
            if (!res)
            {
                var chainStatuses = chain.ChainStatus;
                var sb = new StringBuilder();
                var i = 1;
                foreach (var chainStatus in chainStatuses)
                {
                    sb.Append(string.Format("{0}. {1}\r\n", i++, chainStatus.StatusInformation));
                }
                err = sb.ToString();
            }
            return res;
        }

        /// <summary>
        /// Returns the first certificate from GetAllCertificates whose subject serial number equals
        /// serialNumber, or null when none does.
        /// </summary>
        private static X509Certificate2 GetCertificate(string serialNumber, X509KeyUsageFlags keyUsageFlags)
        {
            var certificates = GetAllCertificates(keyUsageFlags);
            if (certificates.Count > 0)
            {
                var certificateEnumerator = certificates.GetEnumerator();
                while (certificateEnumerator.MoveNext())
                {
                    var certificate = certificateEnumerator.Current;
                    if (GetSerialNumber(certificate).Equals(serialNumber))
                    {
                        return certificate;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Loads store certificates for each prefix. Those under SITHS and TEST SITHS are kept only
        /// if their subject serial number passes IsHsaId, and each kept one is logged to the
        /// console; certificates under other prefixes are added without that check.
        /// </summary>
        private static X509Certificate2Collection GetAllCertificates(X509KeyUsageFlags keyUsageFlags)
        {
            var certs = new X509Certificate2Collection();

            foreach (var issuerPrefix in SmartCardTypes.Values)
            {
                var foundCerts = LoadDigitalSignatureCertificatesFromStore(issuerPrefix, keyUsageFlags);
                if (issuerPrefix.Equals("SITHS") || issuerPrefix.Equals("TEST SITHS"))
                {
                    var certificateEnumerator = foundCerts.GetEnumerator();
                    while (certificateEnumerator.MoveNext())
                    {
                        var cert = certificateEnumerator.Current;
                        if (IsHsaId(GetSerialNumber(cert)))
                        {
                            Console.WriteLine(@"Certificate " + cert.IssuerName.Name + @" and serialnumber <" + GetSerialNumber(cert) + @">  finally added. Thumbprint " + cert.Thumbprint + "\r\n\r\n");
                            certs.Add(cert);
                        }
                    }
                }
                else
                {
                    certs.AddRange(foundCerts);
                }
            }

            return certs;
        }

        /// <summary>
        /// Opens the default X509Store, the current user's personal store, without creating it.
        /// Keeps each certificate whose issuer CN starts with issuedFromFilter and whose key usage
        /// extension shares a bit with keyUsageFlags.
        /// </summary>
        private static X509Certificate2Collection LoadDigitalSignatureCertificatesFromStore(string issuedFromFilter, X509KeyUsageFlags keyUsageFlags)
        {
            var store = new X509Store();
            store.Open(OpenFlags.OpenExistingOnly);

            var collection = new X509Certificate2Collection();

            //Read all certificates in store 
            var certificateEnumerator = store.Certificates.GetEnumerator();

            while (certificateEnumerator.MoveNext())
            {
                var cert = certificateEnumerator.Current;

                //Check if we find the propper issuer
                var cn = cert.Issuer.GetPart("CN", 0);
                if (cn == null || !cn.StartsWith(issuedFromFilter)) continue;

                var extensionEnumerator = cert.Extensions.GetEnumerator();
                //find and check the key usage extension
                while (extensionEnumerator.MoveNext())
                {
                    var ext = extensionEnumerator.Current;
                    if (!ext.Oid.Value.Equals("2.5.29.15") || (((X509KeyUsageExtension)ext).KeyUsages & keyUsageFlags) == 0) continue;

                    // Cert is ok! add to collection. 
                    collection.Add(cert);
                }
            }

            return collection;
        }
        /// <summary>
        /// Accepts 2 or 3 letters, 6 to 8 digits, an optional hyphen, 4 digits, a hyphen and an
        /// alphanumeric tail, ignoring outer whitespace. For example, "AB123456-1234-X1" matches,
        /// while "AB12345-1234-X1" has only five leading digits and fails.
        /// </summary>
        private static bool IsHsaId(string id)
        {
            if (string.IsNullOrWhiteSpace(id)) return false;
            var hsaIdPattern = new Regex("^\\s*([A-Za-z]{2,3})([0-9]{6,8}-{0,1}[0-9]{4})-([0-9A-Za-z]+)\\s*$");
            return hsaIdPattern.IsMatch(id);
        }
    }
}

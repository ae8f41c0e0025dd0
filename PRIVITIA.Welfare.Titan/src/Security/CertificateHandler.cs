/*
 * Finds signing certificates in the default personal certificate store and uses them for sign-in
 * tokens and signatures. A certificate qualifies when its issuer CN starts with one of the
 * SmartCardTypes values and its KeyUsage overlaps the requested flags; certificates under two of
 * those prefixes must also carry a serial number accepted by IsHsaId. Operations pick a
 * certificate (through a picker dialog when several qualify) and branch on its public key OID to
 * use RSA or ECDsa. The token they exchange is a Base64 signature over the ASCII serial number, a
 * '.', and the Base64 serialized certificate. VerifyAuthenticatedUserInfo and GetCertificateType
 * parse that token, and chain checks build the chain with online revocation.
 */
using PRIVITIA.Welfare.Titan.Util;
using System;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.Titan.Security
{
    public class CertificateHandler
    {
        //
        // X.509 Object Identifiers (OID) for public key types.
        //
        private const string strRSAOIDValue = "1.2.840.113549.1.1.1";
        /// <summary>
        /// The switches below compare a key's OID against these two values only; a key of any other
        /// algorithm matches no case and leaves the calling method's result at its default.
        /// </summary>
        private const string strECDsaOIDValue = "1.2.840.10045.2.1";

        /// <summary>
        /// Keys are the type names that GetCertificateType reports; values are prefixes matched
        /// with StartsWith against an issuer CN, both when loading from the store and when
        /// classifying an imported certificate.
        /// </summary>
        static readonly Dictionary<string, string> SmartCardTypes = new Dictionary<string, string>
        {
            {"SITHS", "SITHS"},
            {"TEST SITHS", "TEST SITHS"},
            {"VRK", "VRK"},
            {"EFOS", "Swedish Public Sector HSA Person"},
            {"DVV", "DVV"},
        };

        public bool IsSmartCardInserted()
        {
            // Answers from the certificate store alone; no private key is used, so this is true
            // whenever at least one qualifying certificate is listed.
            return GetAllCertificates(X509KeyUsageFlags.DigitalSignature).Count > 0;
        }

        //
        // Create a digital signature regardless of the certificate's key algorithm.
        // The key algorithm is fetched from the certificate's public key (Oid).
        //
        public bool SignData(string data, out byte[] signature)
        {
            bool result = false;
            byte[] signatureLocal = null;

            // May show the picker dialog when more than one certificate qualifies.
            X509Certificate2 cert = GetCertificate(X509KeyUsageFlags.DigitalSignature);

            switch (cert.PublicKey.Oid.Value)
            {
                // Cryptographic Message Syntax Standard
                case strRSAOIDValue:
                    result = SignDataRSA(data, out signatureLocal, cert);
                    break;

                // The digital signature algorithm as defined in the ANSI X9.62-1998 standard 
                case strECDsaOIDValue:
                    result = SignDataECDsa(data, out signatureLocal, cert);
                    break;
            }
            signature = signatureLocal;
            return result;
        }

        /// <summary>
        /// Hashes the ASCII bytes of data with SHA-256 and signs with PKCS#1 v1.5 through the
        /// CryptoAPI provider. Characters outside ASCII become '?' before signing. The method
        /// returns true or throws; it never returns false.
        /// </summary>
        public bool SignDataRSA(string data, out byte[] signature, X509Certificate2 cert)
        {
            if (cert == null)
            {
                signature = null;
                throw new Exception("No signing certificate found");
            }
            RSACryptoServiceProvider csp = (RSACryptoServiceProvider)cert.PrivateKey;
            try
            {
                signature = csp.SignData(Encoding.ASCII.GetBytes(data), SHA256.Create());
            }
            catch (Exception ex)
            {
                // The out parameter must be assigned before the exception is rethrown.
                signature = null;
                throw;
            }

            return true;
        }


        /// <summary>
        /// The ECDsa counterpart of SignDataRSA: it signs SHA-256 over the ASCII bytes of data. It
        /// likewise returns true or throws.
        /// </summary>
        public bool SignDataECDsa(string data, out byte[] signature, X509Certificate2 cert)
        {
            if (cert == null)
            {
                signature = null;
                throw new Exception("No signing certificate found");
            }
            ECDsa eCDsa = cert.GetECDsaPrivateKey();
            try
            {
                signature = eCDsa.SignData(Encoding.ASCII.GetBytes(data), HashAlgorithmName.SHA256);
            }
            catch (Exception ex)
            {
                signature = null;
                throw;
            }

            return true;
        }

        /// <summary>
        /// The certificate is selected from the store again, possibly through the picker, so the
        /// signature is checked against whichever certificate is chosen at this point.
        /// </summary>
        public bool VerifyData(string data, byte[] signature)
        {
            bool result = false;

            X509Certificate2 cert = GetCertificate(X509KeyUsageFlags.DigitalSignature);

            switch (cert.PublicKey.Oid.Value)
            {
                // Cryptographic Message Syntax Standard
                case strRSAOIDValue:
                    result = VerifyDataRSA(data, signature, cert);
                    break;

                // The digital signature algorithm as defined in the ANSI X9.62-1998 standard 
                case strECDsaOIDValue:
                    result = VerifyDataECDsa(data, signature, cert);
                    break;
            }

            return result;
        }

        public bool VerifyDataRSA(string data, byte[] signature, X509Certificate2 cert)
        {
            // X509Certificate2.Verify reports an invalid chain as false rather than throwing, so
            // no signature check happens for such a certificate.
            if (!cert.Verify())
            {
                return false;
            }
            return ((RSACryptoServiceProvider)cert.PublicKey.Key).VerifyData(Encoding.ASCII.GetBytes(data), SHA256.Create(), signature);
        }

        public bool VerifyDataECDsa(string data, byte[] signature, X509Certificate2 cert)
        {
            if (!cert.Verify())
            {
                return false;
            }
            return cert.GetECDsaPublicKey().VerifyData(Encoding.ASCII.GetBytes(data), signature, HashAlgorithmName.SHA256);
        }

        /// <summary>
        /// Selects a certificate and proves its private key works through AuthenticateUser. It then
        /// builds the sign-in token and takes the subject CN as a friendly name. Returns false only
        /// when the key check fails; a missing certificate or any later failure throws with every
        /// out value cleared.
        /// </summary>
        public bool GetAuthenticatedUserInfo(out string serialNumber, out string signCert, out string friendlyName)
        {
            X509Certificate2 cert = GetCertificate(X509KeyUsageFlags.DigitalSignature);

            serialNumber = null;
            signCert = null;
            friendlyName = null;

            if (cert == null)
            {
                throw new Exception("No certificate found");
            }
            if (!AuthenticateUser(cert))
            {
                return false;  //Failed to authenticate user
            }

            try
            {
                // A failure reading the serial number is ignored here, and serialNumber stays
                // null.
                serialNumber = GetSerialNumber(cert);
            }
            catch (Exception ex)
            {
            }

            try
            {
                try
                {
                    // Base64 never contains '.', so a token built here always splits into exactly
                    // two parts in VerifyAuthenticatedUserInfo and GetCertificateType.
                    switch (cert.PublicKey.Oid.Value)
                    {
                        // Cryptographic Message Syntax Standard
                        case strRSAOIDValue:
                            // PKCS#1 v1.5 padding with SHA-256 matches what the RSA branch of
                            // VerifyAuthenticatedUserInfo checks.
                            byte[] rsaSignature = cert.GetRSAPrivateKey().SignData(Encoding.ASCII.GetBytes(serialNumber), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                            byte[] rsaSerializedCert = cert.Export(X509ContentType.SerializedCert);
                            signCert = Convert.ToBase64String(rsaSignature) + "." + Convert.ToBase64String(rsaSerializedCert);
                            break;

                        // The digital signature algorithm as defined in the ANSI X9.62-1998 standard 
                        case strECDsaOIDValue:
                            byte[] ecdsaSignature = cert.GetECDsaPrivateKey().SignData(Encoding.ASCII.GetBytes(serialNumber), HashAlgorithmName.SHA256);
                            byte[] ecdsaSerializedCert = cert.Export(X509ContentType.SerializedCert);
                            signCert = Convert.ToBase64String(ecdsaSignature) + "." + Convert.ToBase64String(ecdsaSerializedCert);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    signCert = null;
                    throw;
                }
                // Normalises ", " to "," before splitting the subject name, so "CN=Test User,
                // O=Org" gives "CN=Test User" and "O=Org", and friendlyName becomes "Test User".
                // The CN match ignores case through ToLower. A comma inside any value also splits.
                var splits = cert.SubjectName.Name?.Replace(", ", ",").Split(',') ?? new string[0];
                foreach (string part in splits)
                {
                    if (part.ToLower().StartsWith("cn="))
                    {
                        friendlyName = part.Substring(3);
                        break;
                    }
                }
                // Friendly names are capped at 100 characters.
                if (friendlyName.Length > 100)
                {
                    friendlyName = friendlyName.Substring(0, 100);
                }

                return true;
            }
            catch (Exception ex)
            {
                // On failure an empty serial is reported as null, and signCert and friendlyName
                // are cleared so no partial result escapes with the rethrown exception.
                if (serialNumber != null && serialNumber.Equals(string.Empty))
                {
                    serialNumber = null;
                }
                signCert = null;
                friendlyName = null;
                throw;
            }
        }

        /// <summary>
        /// Classifies a token's certificate by issuer. The token must split into exactly two
        /// '.'-separated parts, and the second part must import as a certificate; otherwise the
        /// method throws. It returns false when no SmartCardTypes prefix matches.
        /// </summary>
        public bool GetCertificateType(string signCert, out string type)
        {
            if (signCert == null)
            {
                throw new Exception("Null argument SignCert not allowed"); 
            }
            string[] signCertParts = signCert.Split('.');
            if (signCertParts.Length != 2)
            {
                throw new Exception("SignCert malformatted. Is a certificate user trying to do a normal tss login?");
            }
            X509Certificate2 certificate = new X509Certificate2();
            try
            {
                // Import failures are rethrown as a plain Exception carrying the original message.
                certificate.Import(Convert.FromBase64String(signCertParts[1]));
            }
            catch (Exception e)
            {
                throw new Exception("Unable to import certificate for certificate user. " + e.Message);
            }

            var issuer = StringUtil.GetPart(certificate.Issuer, "CN", 0);
            type = GetTypeFromIssuer(issuer);

            return !string.IsNullOrWhiteSpace(type);
        }

        static string GetTypeFromIssuer(string issuer)
        {
            // When no prefix matches, FirstOrDefault yields a default pair whose Key is null, so
            // type is null and GetCertificateType returns false.
            return SmartCardTypes.FirstOrDefault(i => issuer.StartsWith(i.Value)).Key;
        }

        /// <summary>
        /// Selects the certificate by serial number without any dialog and checks its private key
        /// through AuthenticateUser. The helper for the key's algorithm then validates the chain
        /// online and builds the token.
        /// </summary>
        public bool GetSpecificAuthenticatedUserInfo(string serialNumber, out string signCert)
        {
            bool ret = false;

            X509Certificate2 cert = GetCertificate(serialNumber, X509KeyUsageFlags.DigitalSignature);

            serialNumber = null;
            signCert = null;

            if (cert == null)
            {
                throw new Exception("No certificate found");
            }
            if (!AuthenticateUser(cert))
            {
                return false;  //Failed to authenticate user
            }

            switch (cert.PublicKey.Oid.Value)
            {
                // Cryptographic Message Syntax Standard
                case strRSAOIDValue:
                    ret = GetSpecificAuthenticatedUserInfoRsa(serialNumber, out signCert, cert);
                    break;

                // The digital signature algorithm as defined in the ANSI X9.62-1998 standard 
                case strECDsaOIDValue:
                    ret = GetSpecificAuthenticatedUserInfoECDsa(serialNumber, out signCert, cert);
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Builds the chain before signing; a failed chain throws with the numbered status text
        /// from Verify appended to the message.
        /// </summary>
        bool GetSpecificAuthenticatedUserInfoRsa(string serialNumber, out string signCert, X509Certificate2 cert)
        {
            bool result;
            string error;
            if (Verify(cert, out error))
            {
                try
                {
                    // The serial signed here is read from the certificate itself, so the token
                    // always matches that certificate's subject.
                    serialNumber = GetSerialNumber(cert);
                    byte[] signature = ((RSACryptoServiceProvider)cert.PrivateKey).SignData(Encoding.ASCII.GetBytes(serialNumber), SHA256.Create());
                    byte[] serializedCert = cert.Export(X509ContentType.SerializedCert);
                    signCert = Convert.ToBase64String(signature) + "." + Convert.ToBase64String(serializedCert);
                    result = true;
                }
                catch (Exception ex)
                {
                    signCert = null;
                    throw;
                }
            }
            else
            {
                StringBuilder msg = new StringBuilder("Not able to Verify certificate for " + serialNumber + "\r\n");
                msg.Append(error);
                throw new Exception(msg.ToString());
            }

            return result;
        }

        /// <summary>
        /// Same steps as the RSA helper, signing with the ECDsa private key and SHA-256.
        /// </summary>
        bool GetSpecificAuthenticatedUserInfoECDsa(string serialNumber, out string signCert, X509Certificate2 cert)
        {
            bool result;
            string error;
            if (Verify(cert, out error))
            {
                try
                {
                    serialNumber = GetSerialNumber(cert);
                    byte[] signature = cert.GetECDsaPrivateKey().SignData(Encoding.ASCII.GetBytes(serialNumber), HashAlgorithmName.SHA256);
                    byte[] serializedCert = cert.Export(X509ContentType.SerializedCert);
                    signCert = Convert.ToBase64String(signature) + "." + Convert.ToBase64String(serializedCert);
                    result = true;
                }
                catch (Exception ex)
                {
                    signCert = null;
                    throw;
                }
            }
            else
            {
                StringBuilder msg = new StringBuilder("Not able to Verify certificate for " + serialNumber + "\r\n");
                msg.Append(error);
                throw new Exception(msg.ToString());
            }

            return result;
        }

        public bool IsCertificateInStore(string serialNumber)
        {
            // Compares serial numbers with string Equals, which is ordinal and case-sensitive.
            return GetAllCertificates(X509KeyUsageFlags.DigitalSignature).Cast<X509Certificate2>().Any(certificate => GetSerialNumber(certificate).Equals(serialNumber));
        }

        /// <summary>
        /// Builds the same token as GetAuthenticatedUserInfo but without AuthenticateUser, chain
        /// validation or a friendly name. Signing goes through the RSA CryptoAPI provider.
        /// </summary>
        public bool GetUserInfo(out string serialNumber, out string signCert)
        {
            X509Certificate2 cert = GetCertificate(X509KeyUsageFlags.DigitalSignature);

            serialNumber = null;
            signCert = null;

            if (cert == null)
            {
                throw new Exception("No certificate found");
            }

            try
            {
                serialNumber = GetSerialNumber(cert);
                byte[] signature = ((RSACryptoServiceProvider)cert.PrivateKey).SignData(Encoding.ASCII.GetBytes(serialNumber), SHA256.Create());
                byte[] serializedCert = cert.Export(X509ContentType.SerializedCert);
                signCert = Convert.ToBase64String(signature) + "." + Convert.ToBase64String(serializedCert);
                return true;
            }
            catch (Exception ex)
            {
                serialNumber = null;
                signCert = null;
                throw;
            }
        }

        /// <summary>
        /// Validates a token in a fixed order: format, certificate import, chain build with online
        /// revocation, signature over serialNumber, then a check that the certificate's own serial
        /// equals serialNumber. Each failure before the signature step, and a serial mismatch after
        /// it, throws. The return value reflects only the signature check.
        /// </summary>
        public bool VerifyAuthenticatedUserInfo(string serialNumber, string signCert)
        {
            bool ret = false;

            if (serialNumber == null || signCert == null)
            {
                throw new Exception("Null argument SerialNumber or SignCert not allowed"); 
            }
            string[] signCertParts = signCert.Split('.');
            if (signCertParts.Length != 2)
            {
                throw new Exception("SignCert malformatted. Is a certificate user trying to do a normal tss login?");
            }
            X509Certificate2 cert = new X509Certificate2();
            try
            {
                cert.Import(Convert.FromBase64String(signCertParts[1]));
            }
            catch (Exception e)
            {
                throw new Exception("Unable to import certificate for certificate user. Is a certificate user trying to do a normal tss login? " + e.Message);
            }

            string error;
            if (!Verify(cert, out error))
            {
                StringBuilder msg = new StringBuilder("Not able to Verify certificate for " + serialNumber + "\r\n");
                msg.Append(error);
                throw new Exception(msg.ToString());
            }

            switch (cert.PublicKey.Oid.Value)
            {
                // Cryptographic Message Syntax Standard
                case strRSAOIDValue:
                    // The first token part is the signature and the serialNumber argument is the
                    // signed data, so a token built for one serial fails for any other.
                    ret = ((RSACryptoServiceProvider)cert.PublicKey.Key).VerifyData(Encoding.ASCII.GetBytes(serialNumber), SHA256.Create(), Convert.FromBase64String(signCertParts[0]));
                    break;

                // The digital signature algorithm as defined in the ANSI X9.62-1998 standard 
                case strECDsaOIDValue:
                    ret = cert.GetECDsaPublicKey().VerifyData(Encoding.ASCII.GetBytes(serialNumber), Convert.FromBase64String(signCertParts[0]), HashAlgorithmName.SHA256);
                    break;
            }

            // Binds the claimed serial to the certificate. A valid signature over a serial that
            // differs from the certificate subject still throws here.
            if (!GetSerialNumber(cert).Equals(serialNumber))
            {
                throw new Exception("SerialNumber parameter in (" + serialNumber + ") missmatches the certificate SerialNumber (" + GetSerialNumber(cert) + ")");
            }

            return ret;
        }

        /// <summary>
        /// Proves the selected certificate's private key can be used, by the method matching its
        /// algorithm. Any other key algorithm returns false.
        /// </summary>
        private static bool AuthenticateUser(X509Certificate2 cert)
        {
            bool ret = false;

            switch (cert.PublicKey.Oid.Value)
            {
                // Cryptographic Message Syntax Standard
                case strRSAOIDValue:
                    ret = AuthenticateWithRSACertificate(cert);
                    break;

                // The digital signature algorithm as defined in the ANSI X9.62-1998 standard 
                case strECDsaOIDValue:
                    ret = AuthenticateWithECDsaCertificate(cert);
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Encrypts a fixed one-byte payload with the public key using PKCS#1 v1.5 (fOAEP false),
        /// then decrypts it with the private key. The decrypted bytes are discarded; success is
        /// that decryption did not throw, so the method returns true or throws.
        /// </summary>
        private static bool AuthenticateWithRSACertificate(X509Certificate2 cert)
        {
            // Look for the smart card.
            byte[] clearData = Encoding.ASCII.GetBytes("A");

            // Use the public key to encrypt some data.
            byte[] sentToServerEncryptedData = ((RSACryptoServiceProvider)cert.PublicKey.Key).Encrypt(clearData, false);

            // Use the smart card to decrypt the data.
            ((RSACryptoServiceProvider)cert.PrivateKey).Decrypt(sentToServerEncryptedData, false);

            return true;
        }

        /// <summary>
        /// Signs a fixed one-byte payload with the private key and verifies it with the public key.
        /// It returns false only when that verification fails.
        /// </summary>
        private static bool AuthenticateWithECDsaCertificate(X509Certificate2 cert)
        {
            ECDsa publicKey = cert.GetECDsaPublicKey();
            ECDsa privateKey = cert.GetECDsaPrivateKey();


            // Look for the smart card.
            bool ret;
            byte[] datatoVerify = Encoding.ASCII.GetBytes("A");
            byte[] signature = privateKey.SignData(datatoVerify, HashAlgorithmName.SHA256);
            if (publicKey.VerifyData(datatoVerify, signature, HashAlgorithmName.SHA256))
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
        /// SerialNumber is a HSA id, subject is all the fields of the cert
        /// </summary>
        private static string GetSerialNumber(X509Certificate2 cert)
        {
            // Reads the SERIALNUMBER attribute from the subject through StringUtil.GetPart with
            // index 0. This value is the identity that every token signs and that IsHsaId checks.
            return StringUtil.GetPart(cert.Subject, "SERIALNUMBER", 0);
        }

        /// <summary>
        /// Builds the chain with online revocation checking, which can need network access. On
        /// failure err lists each chain status as a numbered line, for example "1. &lt;first
        /// status&gt;\r\n2. &lt;second status&gt;\r\n"; on success err is null.
        /// </summary>
        private static bool Verify(X509Certificate2 cert, out string err)
        {
            using (X509Chain chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                bool valid = chain.Build(cert);
                err = null;
                if (!valid)
                {
                    StringBuilder msg = new StringBuilder();
                    int index = 1;
                    foreach (X509ChainStatus status in chain.ChainStatus)
                    {
                        msg.Append(string.Format("{0}. {1}\r\n", index++, status.StatusInformation));
                    }
                    err = msg.ToString();
                }
                return valid;
            }
        }

        /// <summary>
        /// Returns false only when no qualifying certificate exists. Otherwise it runs a chain
        /// build for the first certificate while the busy form is shown, discards the outcome, and
        /// returns true.
        /// </summary>
        public bool CacheRevocationInfo()
        {
            X509Certificate2Collection localCertificateCollection = GetAllCertificates(X509KeyUsageFlags.DigitalSignature);
            if (localCertificateCollection.Count < 1)
            {
                return false;
            }

            BusyForm.Create();
            string err;
            Verify(localCertificateCollection[0], out err);
            BusyForm.Destroy();

            return true;
        }

        /// <summary>
        /// With no candidates returns null; with one, returns it without any UI. With several,
        /// shows a modal picker with the first entry preselected and returns the chosen
        /// certificate, or null when the picker reports index -1.
        /// </summary>
        private static X509Certificate2 GetCertificate(X509KeyUsageFlags keyUsageFlags)
        {
            X509Certificate2Collection localCertificateCollection = GetAllCertificates(keyUsageFlags);

            if (localCertificateCollection.Count < 1)
            {
                return null;
            }
            else if (localCertificateCollection.Count == 1)
            {
                return localCertificateCollection[0];
            }
            else
            {
                CertificatePicker certificatePicker = new CertificatePicker();
                certificatePicker.AddListItems(localCertificateCollection);
                certificatePicker.SetSelectedListItemIndex(0);
                certificatePicker.ShowDialog();
                if (certificatePicker.GetSelectedListItemIndex() != -1)
                {
                    return localCertificateCollection[certificatePicker.GetSelectedListItemIndex()];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first qualifying certificate whose subject serial equals serialNumber, or
        /// null; no dialog is shown.
        /// </summary>
        private static X509Certificate2 GetCertificate(string serialNumber, X509KeyUsageFlags keyUsageFlags)
        {
            X509Certificate2Collection localCertificateCollection = GetAllCertificates(keyUsageFlags);
            if (localCertificateCollection.Count > 0)
            {
                X509Certificate2Enumerator enumerator = localCertificateCollection.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    X509Certificate2 certificate = enumerator.Current;
                    if (GetSerialNumber(certificate).Equals(serialNumber))
                    {
                        return certificate;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs one store scan per SmartCardTypes prefix and merges the results. Certificates under
        /// the prefixes named in the condition below are kept only when their subject serial passes
        /// IsHsaId; the other prefixes add every match.
        /// </summary>
        private static X509Certificate2Collection GetAllCertificates(X509KeyUsageFlags keyUsageFlags)
        {
            var result = new X509Certificate2Collection();
            foreach(var issuedFromFilter in SmartCardTypes.Values)
            {
                var certificates = LoadDigitalSignatureCertificatesFromStore(issuedFromFilter, keyUsageFlags);
                // only keep certs issued by SITHS that carry a personal HSA id
                if (issuedFromFilter.Equals("SITHS") || issuedFromFilter.Equals("TEST SITHS"))
                {
                    X509Certificate2Enumerator certificateEnumerator = certificates.GetEnumerator();
                    while (certificateEnumerator.MoveNext())
                    {
                        X509Certificate2 certificate = certificateEnumerator.Current;
                        if (IsHsaId(GetSerialNumber(certificate)))
                        {
                            result.Add(certificate);
                        }
                    }
                }
                else
                {
                    result.AddRange(certificates);
                }
            }
            return result;
        }

        private static X509Certificate2Collection LoadDigitalSignatureCertificatesFromStore(string issuedFromFilter, X509KeyUsageFlags keyUsageFlags)
        {
            // A parameterless X509Store is the current user's personal store, opened read-only;
            // OpenExistingOnly avoids creating it when absent.
            X509Store personalStore = new X509Store();
            personalStore.Open(OpenFlags.OpenExistingOnly);

            X509Certificate2Collection certificatesWithDigSig = new X509Certificate2Collection();

            X509Certificate2Enumerator personalEnumerator = personalStore.Certificates.GetEnumerator();
            while (personalEnumerator.MoveNext())
            {
                X509Certificate2 certificate = personalEnumerator.Current;
                
                var issuedBy = StringUtil.GetPart(certificate.Issuer, "CN", 0);

                // The issuer CN must start with the filter, so one prefix covers several issuing
                // CAs. A null CN is skipped.
                if ((issuedBy != null) && issuedBy.StartsWith(issuedFromFilter))
                {
                    X509ExtensionEnumerator extensionsEnumerator = certificate.Extensions.GetEnumerator();
                    while (extensionsEnumerator.MoveNext())
                    {
                        X509Extension extension = extensionsEnumerator.Current;
                        // 2.5.29.15 == KeyUsage
                        if ((extension.Oid.Value.Equals("2.5.29.15")) && 
                            ((((X509KeyUsageExtension)extension).KeyUsages & keyUsageFlags) != 0))
                        {
                            certificatesWithDigSig.Add(certificate);
                        }
                    }
                }
            }
            return certificatesWithDigSig;
        }

        /// <summary>
        /// Null, empty or whitespace ids are rejected before the regex. The pattern needs 2 or 3
        /// letters, 6 to 8 digits, an optional '-', 4 more digits, a '-', then one or more letters
        /// or digits, with surrounding whitespace allowed. For example, "SE1234567890-AB12"
        /// matches: the digits split as 123456 and 7890. "SE12345678-12EE" does not, because its 8
        /// digits cannot fill both digit groups.
        /// </summary>
        internal static bool IsHsaId(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
                return false;
            // This regex tests for pattern SE12345678-12EE
            return System.Text.RegularExpressions.Regex.IsMatch(id, @"^\s*([A-Za-z]{2,3})([0-9]{6,8}-{0,1}[0-9]{4})-([0-9A-Za-z]+)\s*$");
        }
    }
}

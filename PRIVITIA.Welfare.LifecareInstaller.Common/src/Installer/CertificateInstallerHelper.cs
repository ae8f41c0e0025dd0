/*
 * Decrypts a certificate package with a caller-supplied password, installs it through
 * CertificateMmcHelper and turns the outcome into a flat list of result messages. InstallCert
 * builds a CertificateInfo from the decrypted certificate bytes, the decrypted certificate
 * password and a full-control grant for each listed app pool, then hands it to AddCert.
 * ParseResult flattens AddCert's result, and the two GetResult overloads word each message.
 * InstallCert does not throw: each failure comes back as a single Fail entry.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;
using PRIVITIA.Welfare.LifecareInstaller.ClientCertInstallerLibrary;
using PRIVITIA.Welfare.Common.Security;
using System.Security;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public class CertificateInstallerHelper
    {
        public List<CertificateInstallerResult> InstallCert(CertificateInstallerInformation certificateInstallerInformation, string password)
        {
            var certificateMmcHelper = new CertificateMmcHelper();
            CertificateInfo certificateInfo;
            try
            {
                certificateInfo = new CertificateInfo
                {
                    CertificateBase64 = DecryptCert(certificateInstallerInformation.EncryptedCertificateBase64, password),
                    Password = DecryptPassword(certificateInstallerInformation.EncryptedPassword, password),
                    AppPoolList = certificateInstallerInformation.AppPoolList
                        .Select(x => new AppPoolInfo
                        {
                            Permission = Permission.FullControl,
                            User = x
                        })
                        .ToList()
                };
            }
            catch (Exception)
            {
                // Any exception while building the info is reported as an invalid password,
                // including bad base64 or a null AppPoolList.
                return new List<CertificateInstallerResult>
                {
                    new CertificateInstallerResult
                    {
                        Message = "Invalid password", 
                        Result = AppPoolInstallResult.Fail
                    }
                };
            }


            try
            {
                var result = certificateMmcHelper.AddCert(certificateInfo);
                return ParseResult(result);
            }
            catch (Exception e)
            {
                // Errors from AddCert or ParseResult come back as one Fail entry carrying the
                // exception's message.
                return new List<CertificateInstallerResult>
                {
                    new CertificateInstallerResult
                    {
                        Message = e.Message, 
                        Result = AppPoolInstallResult.Fail
                    }
                };
            }
        }
        
        /// <summary>
        /// Root entries come first, then each personal-store certificate followed by its app pool
        /// entries; one root plus one client with two pools gives four messages in that order.
        /// </summary>
        public List<CertificateInstallerResult> ParseResult(CertificateInfoResult result)
        {
            var consoleResults = new List<CertificateInstallerResult>();
            foreach (var certResult in result.TrustedRootResult)
            {
                consoleResults.Add(this.GetResult(certResult, "Root"));
            }
            
            foreach (var certResult in result.PersonalStoreResult)
            {
                consoleResults.Add(this.GetResult(certResult, "Client"));
                foreach(AppPoolResult appPoolResult in certResult.AppPoolResult)
                {
                    consoleResults.Add(GetResult(appPoolResult));
                }
            }

            return consoleResults;
        }

        /// <summary>
        /// A failed pool permission yields Warning, whereas a failed certificate in the other
        /// overload yields Fail.
        /// </summary>
        public static CertificateInstallerResult GetResult(AppPoolResult appPoolResult)
        {
            if (appPoolResult.Success)
            {
                return new CertificateInstallerResult { Message = "Permission for " + appPoolResult.AppPoolName + " Added", Result = AppPoolInstallResult.Success };
            }

            return new CertificateInstallerResult { Message = "Permission for " + appPoolResult.AppPoolName + " Failed", Result = AppPoolInstallResult.Warning };
        }

        /// <summary>
        /// The prefix is joined without a space, giving messages such as "RootCertificate X
        /// Updated" or "ClientCertificate X Failed".
        /// </summary>
        public CertificateInstallerResult GetResult(CertificateResult certResult, string prefix)
        {
            if (certResult.Success)
            {
                return new CertificateInstallerResult { Message = prefix + "Certificate " + certResult.Name + " Updated", Result = AppPoolInstallResult.Success };
            }

            return new CertificateInstallerResult { Message = prefix + "Certificate " + certResult.Name + " Failed", Result = AppPoolInstallResult.Fail };
        }

        /// <summary>
        /// Copies the password into a SecureString for SymmetricEncryptor and returns the raw
        /// decrypted bytes; bad base64 throws FormatException, which reaches InstallCert's first
        /// catch.
        /// </summary>
        private byte[] DecryptCert(string encryptedCertBase64, string password)
        {
            var securePassword = new SecureString();
            foreach (char c in password) securePassword.AppendChar(c);
            var symmetricEncryptor = new SymmetricEncryptor(securePassword);
            return symmetricEncryptor.Decrypt(Convert.FromBase64String(encryptedCertBase64));
        }

        /// <summary>
        /// Same decryption as DecryptCert, but the bytes are read as ASCII, so any byte above 127
        /// becomes a question mark.
        /// </summary>
        private string DecryptPassword(string encryptedPassword, string password)
        {
            var securePassword = new SecureString();
            foreach (char c in password) securePassword.AppendChar(c);
            var symmetricEncryptor = new SymmetricEncryptor(securePassword);
            var decrypt = symmetricEncryptor.Decrypt(Convert.FromBase64String(encryptedPassword));
            return Encoding.ASCII.GetString(decrypt);
        }
    }


    /// <summary>
    /// InstallCert reads only the two encrypted fields and AppPoolList; each AppPoolList entry
    /// becomes a user granted full control.
    /// </summary>
    public class CertificateInstallerInformation
    {
        public string Name { get; set; }
        
        public string Description { get; set; }

        public string ValidFrom { get; set; }

        public string ValidTo { get; set; }

        public string EncryptedPassword { get; set; }

        public string EncryptedCertificateBase64 { get; set; }

        public string[]  AppPoolList { get; set; }
    }

    public class CertificateInstallerResult
    {
        public AppPoolInstallResult Result { get; set; }
        
        public string Message { get; set; }
    }
}

/*
 * Imports a password-protected certificate bundle into the local machine stores and reports what
 * happened. AddCert resets a shared result object, and AddToStore then walks every certificate in
 * the bundle. Certificates that carry a private key go to the Personal store, and a permission is
 * granted on them for each listed account; the rest go to Trusted Root. Store and permission
 * failures are caught and recorded in the result objects rather than thrown, so only a failing
 * Import escapes AddCert. Permissions are granted by filling placeholders in an embedded
 * PowerShell script and running it in a hidden process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace PRIVITIA.Welfare.LifecareInstaller.ClientCertInstallerLibrary
{
    public class CertificateMmcHelper
    {
        /// <summary>
        /// Shared by AddCert and the store helpers; AddCert installs a fresh instance on each call,
        /// so results returned earlier are not changed.
        /// </summary>
        CertificateInfoResult _result;
        public CertificateInfoResult AddCert(CertificateInfo info)
        {
            _result = new CertificateInfoResult();

            this.AddToStore(info);

            return _result;
        }

        private void AddToStore(CertificateInfo info)
        {
            var collection = new X509Certificate2Collection();
            // MachineKeySet puts private keys in the local computer key store rather than the
            // current user's, and PersistKeySet keeps them after import; a wrong password or bad
            // data throws here and is not caught.
            collection.Import(info.CertificateBase64, info.Password,
                X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);

            var certs = collection.GetEnumerator();

            while (certs.MoveNext())
            {
                var cert = certs.Current;

                // The presence of a private key alone decides the target store.
                if (cert.HasPrivateKey)
                {
                    var certResult = new CertificateResult()
                    {
                        Name = cert.Subject,
                        Thumbprint = cert.Thumbprint,
                    };
                    // The result is listed before the store call, so it is reported even when that
                    // call fails.
                    this._result.PersonalStoreResult.Add(certResult);
                    this.AddToMyStore(cert, certResult);

                    // Permissions are attempted for every listed account even if adding to the
                    // store failed; AppPoolList must not be null here, or the loop throws.
                    foreach (var appPool in info.AppPoolList)
                    {
                        var appPoolResult = this.AddPermission(cert, appPool.User, appPool.Permission);
                        certResult.AppPoolResult.Add(appPoolResult);
                    }
                }
                else
                {
                    var certResult = new CertificateResult()
                    {
                        Name = cert.Subject,
                        Thumbprint = cert.Thumbprint,
                    };
                    this._result.TrustedRootResult.Add(certResult);
                    this.AddToTrustedStore(cert, certResult);
                }
            }
        }
        private void AddToTrustedStore(X509Certificate2 cert, CertificateResult certresult)
        {
            try
            {
                var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadWrite);
                // A certificate already present is reported as AlreadyAdded and still counts as
                // success.
                if (!store.Certificates.Contains(cert))
                {
                    store.Add(cert);
                    certresult.Added = "true";
                }
                else
                {
                    certresult.Added = "AlreadyAdded";
                }
                store.Close();
                certresult.Success = true;
            }
            catch (Exception ex)
            {
                certresult.Success = false;
                certresult.ErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// Same steps as AddToTrustedStore, but against the local machine Personal store, which is
        /// the path GetScript writes into the Location placeholder.
        /// </summary>
        public void AddToMyStore(X509Certificate2 cert, CertificateResult certresult)
        {
            try
            {
                var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadWrite);
                if (!store.Certificates.Contains(cert))
                {
                    store.Add(cert);
                    certresult.Added = "true";
                }
                else
                {
                    certresult.Added = "AlreadyAdded";
                }
                store.Close();
                certresult.Success = true;
            }
            catch (Exception ex)
            {
                certresult.Success = false;
                certresult.ErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// Waits for the script with no timeout and captures none of its output; success means exit
        /// code 0, so a nonzero exit leaves ErrorMsg empty.
        /// </summary>
        public AppPoolResult AddPermission(X509Certificate2 cert, string user, Permission permission)
        {
            try
            {
                var script = GetScript(cert, user, permission);
                // -EncodedCommand takes Base64 of UTF-16LE text, which Encoding.Unicode produces,
                // so quotes inside the script need no escaping on the command line.
                var encodedCommand = Convert.ToBase64String(Encoding.Unicode.GetBytes(script));
                var p = Process.Start(new ProcessStartInfo
                {
                    FileName = "powershell.exe",
                    Arguments = "-NoProfile -ExecutionPolicy unrestricted -EncodedCommand \"" + encodedCommand + "\"",
                    UseShellExecute = false,
                    CreateNoWindow = true
                });
                p.WaitForExit();

                return new AppPoolResult() { AppPoolName = user, ErrorMsg = "", Success = p.ExitCode == 0 };
            }
            catch (Exception ex)
            {
                // Start failures and script-loading errors, such as a missing resource, end up
                // here with the exception message.
                return new AppPoolResult() { AppPoolName = user, ErrorMsg = ex.Message, Success = false };
            }
        }

        private string FindKeyLocation(string keyFileName)
        {
            //machine-wide key files location
            var location = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                           + @"\Microsoft\Crypto\RSA\MachineKeys";
            var keyFile = Directory.GetFiles(location, keyFileName);
            if (keyFile.Length > 0)
                return location;

            //user profile location for key files
            keyFile = Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Microsoft\Crypto\RSA\");
            if (keyFile.Length > 0)
            {
                foreach (var directory in keyFile)
                {
                    var keyFilePath = Directory.GetFiles(directory, keyFileName);
                    if (keyFilePath.Length > 0)
                        return directory;
                }
            }

            throw new Exception("Private key exists but is not accessible");
        }

        private string GetScript(X509Certificate2 cert, string user, Permission permission)
        {
            string script;
            // The manifest name must match the embedded AddPermission.ps1 exactly; otherwise the
            // stream is null and the reader throws.
            using (Stream stream = Assembly.GetExecutingAssembly()
                .GetManifestResourceStream("PRIVITIA.Welfare.LifecareInstaller.ClientCertInstallerLibrary.AddPermission.ps1"))
            using (StreamReader reader = new StreamReader(stream))
            {
                script = reader.ReadToEnd();
            }

            // The user becomes a single-quoted literal, ACCESS_SSS_WEB_CERT is written as "Read"
            // while FullControl stays "FullControl", the location is fixed, and the thumbprint is
            // double-quoted.
            script = script.Replace("@UserName@", QuotePowerShell(user))
                .Replace("@Permission@", "\"" + (permission == Permission.ACCESS_SSS_WEB_CERT ? Permission.Read : permission).ToString() + "\"")
                .Replace("@Location@", "\"" + @"\LocalMachine\My" + "\"")
                .Replace("@Thumprint@", "\"" + cert.Thumbprint + "\"");

            return script;
        }

        /// <summary>
        /// Builds a PowerShell single-quoted literal by doubling each ASCII or curly single quote,
        /// so a'b becomes 'a''b', and null gives ''.
        /// </summary>
        private static string QuotePowerShell(string value)
        {
            var text = (value ?? string.Empty)
                .Replace("'", "''")
                .Replace("\u2018", "\u2018\u2018")
                .Replace("\u2019", "\u2019\u2019");
            return "'" + text + "'";
        }
    }
}

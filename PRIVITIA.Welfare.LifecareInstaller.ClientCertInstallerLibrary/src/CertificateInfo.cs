/*
 * Input to AddCert: the raw certificate bundle bytes, its password, and the accounts that get
 * permissions on key-bearing certificates.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.LifecareInstaller.ClientCertInstallerLibrary
{
    public class CertificateInfo
    {
        public byte[] CertificateBase64 { get; set; }
        public string Password { get; set; }
        public List<AppPoolInfo> AppPoolList { get; set; }
    }
}

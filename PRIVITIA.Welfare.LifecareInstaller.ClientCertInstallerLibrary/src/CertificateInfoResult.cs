/*
 * Collects the per-certificate outcomes of one import, split by target store, and derives an
 * overall verdict and a text report.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.LifecareInstaller.ClientCertInstallerLibrary
{
    public class CertificateInfoResult
    {
        public CertificateInfoResult()
        {
            this.TrustedRootResult = new List<CertificateResult>();
            this.PersonalStoreResult = new List<CertificateResult>();
        }

        public List<CertificateResult> TrustedRootResult { get; set; }
        public List<CertificateResult> PersonalStoreResult { get; set; }

        /// <summary>
        /// True only when every entry in both lists passes IsSuccess; two empty lists also give
        /// true, since All on an empty sequence returns true.
        /// </summary>
        public bool Success
        {
            get
            {
                if (TrustedRootResult.All(x => x.IsSuccess) && PersonalStoreResult.All(x => x.IsSuccess))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Lists Personal results first and then Trusted Root ones, and each entry starts on its
        /// own line.
        /// </summary>
        public override string ToString()
        {
            var output = string.Empty;

            output += "Personal: ";
            foreach(var result in PersonalStoreResult)
            {
                output += result.ToString();
            }
            output += "\nTrustedRoot: ";
            foreach (var result in TrustedRootResult)
            {
                output += result.ToString();
            }
            return output;
        }
    }
}

/*
 * Records the outcome of installing one certificate: the store result, the Added marker ("true" or
 * "AlreadyAdded"), any error and the permission results for each account.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.LifecareInstaller.ClientCertInstallerLibrary
{
    public class CertificateResult
    {
        public CertificateResult()
        {
            this.AppPoolResult = new List<AppPoolResult>();
        }

        public string Name { get; set; }
        public string Thumbprint { get; set; }
        public string Added { get; set; }
        public bool Success { get; set; }
        public string ErrorMsg { get; set; }
        /// <summary>
        /// Both the store step and every permission step must succeed; with no permission results,
        /// as for Trusted Root certificates, only Success counts.
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                if(this.Success)
                {
                    if(this.AppPoolResult.All(x=>x.Success))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public List<AppPoolResult> AppPoolResult { get; set; }
        /// <summary>
        /// Example: Name CN=x, Added true, no error and one pool give "\nCert: CN=x: Added: true",
        /// followed by that pool's own line.
        /// </summary>
        public override string ToString()
        {
            var errormsg = "";

            if (!string.IsNullOrEmpty(this.ErrorMsg))
            {
                errormsg = ": ErrorMsg: "+ this.ErrorMsg;
            }
            var output = "\nCert: " + this.Name + ": Added: " + this.Added + errormsg;

            foreach (var result in this.AppPoolResult)
            {
                output += result.ToString();
            }

            return output;
        }
    }
}

/*
 * Outcome of granting a permission to one account, plus a one-line text report.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.ClientCertInstallerLibrary
{
    public class AppPoolResult
    {
        public string AppPoolName { get; set; }
        public bool Success { get; set; }
        public string ErrorMsg { get; set; }

        /// <summary>
        /// Example: AppPoolName pool1, Success true and no error give "\nAppPool: pool1:
        /// AddedPermission: True"; a non-empty error appends ": ErrorMsg: " and the message.
        /// </summary>
        public override string ToString()
        {
            string errormsg = "";

            if (!string.IsNullOrEmpty(this.ErrorMsg))
            {
                errormsg = ": ErrorMsg: " + this.ErrorMsg;
            }

            return string.Format("\nAppPool: {0}: AddedPermission: {1}{2}", this.AppPoolName, this.Success, errormsg);
        }
    }
}

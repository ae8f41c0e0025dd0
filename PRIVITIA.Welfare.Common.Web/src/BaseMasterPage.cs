/*
 * Gives master pages access to the per-request ExecutionContext and to configuration derived from
 * it. CurrentConfiguration resolves the domain that context names, and ApplicationConfiguration
 * reads this application's entry from that domain's reader, so both throw when no ExecutionContext
 * can be found.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PRIVITIA.Welfare.Common.Configuration;


namespace PRIVITIA.Welfare.Common.Web
{
    public class BaseMasterPage : MasterPage
    {

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }



        #region ConfigurationReader methods

        public ConfigurationDomain CurrentConfiguration
        {
            get
            {
                // Resolved on every access, so the domain follows whatever context the current
                // request carries.
                var context = this.ExecutionContext;
                return ConfigurationManager.GetDomain(context.CurrentDomain);
            }
        }



        #endregion ConfigurationReader methods

        // Provide read-only access to the page's ExecutionContext variable 
        public ExecutionContext ExecutionContext
        {
            get
            {
                ExecutionContext context;
                // Request Items are checked first, then Session under a different key; when both
                // are null the getter throws instead of returning null, so callers need no null
                // check.
                context = (ExecutionContext)Context.Items["PRIVITIA.Welfare.UserContext"];

                if (context == null)
                {
                    context = (ExecutionContext)Session["PRIVITIA.ExecutionContext"];
                }
                if (context == null)
                {
                    throw new ApplicationException("PRIVITIA.ExecutionContext is null");
                }

                return context;
            }
        }


        public string ApplicationKey
        {
            get
            {
                return PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.ApplicationKey;
            }
        }


        public ConfigurationItem ApplicationConfiguration
        {
            get
            {
                // Indexes the domain's reader by the shared ApplicationKey from
                // ConfigurationManager.
                return CurrentConfiguration.GetReader()[ApplicationKey];
            }
        }
        [Obsolete("Please use the PRIVITIA.Welfare.Common.Web.Controls.PdfGenerator instead")]
        public void GeneratePdfFromControl(Control controlToGeneratePdfFrom, string fileName)
        {
            throw new NotSupportedException("Please use the PRIVITIA.Welfare.Common.Web.Controls.PdfGenerator instead");
        }
    }

}

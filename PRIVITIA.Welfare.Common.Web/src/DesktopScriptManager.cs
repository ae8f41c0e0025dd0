/*
 * Builds the head markup for desktop pages as a string: a meta tag, a base and a theme stylesheet
 * under a desktop root URL taken from domain configuration, three application.css links at
 * increasing folder depths, and an optional custom stylesheet chosen from the query string, the
 * session or configuration.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Web
{
    public static class DesktopScriptManager
    {
        public static string CreateDesktopHead(ExecutionContext context)
        {
            StringBuilder sb = new StringBuilder();
            // Used to inform lync / skype of what kind of pages we access.. 
            sb.AppendLine("<meta name=\"SKYPE_TOOLBAR\" content=\"SKYPE_TOOLBAR_PARSER_COMPATIBLE\"/>");
            sb.AppendLine(CreateStyleReferences(context));
            return sb.ToString();
        }
        public static string CreateStyleReferences(ExecutionContext context)
        {
            StringBuilder sb = new StringBuilder();
            string customCssFileUrl = string.Empty;
            string cdn = string.Empty;
            string cssUrl = string.Empty;

            // The open desktop root is preferred, with the DesktopWeb folder appended; otherwise
            // the closed desktop root is used as is. For example a root of 'od' becomes
            // 'od/PRIVITIA.Welfare.Common.DesktopWeb/' and then
            // 'od/PRIVITIA.Welfare.Common.DesktopWeb/CSS/'. With neither configured, no base or
            // theme links are written.
            ConfigurationReader reader = ConfigurationManager.GetReader(context.DomainId);
            //Open desktop
            reader.TryGetString("Common.Web.Applications.OpenDesktopWeb.RootUrl", out cssUrl);
            if (string.IsNullOrEmpty(cssUrl))
            {
                //Closed desktop
                reader.TryGetString("Common.Web.Applications.DesktopWeb.RootUrl", out cssUrl);
            }
            else
            {
                if (!cssUrl.EndsWith("/"))
                {
                    cssUrl = cssUrl + "/";
                }
                cssUrl = cssUrl + "PRIVITIA.Welfare.Common.DesktopWeb/";
            }
            if (!string.IsNullOrEmpty(cssUrl))
            {
                if (!cssUrl.EndsWith("/"))
                {
                    cssUrl = cssUrl + "/";
                }
                cdn = cssUrl + "CSS/";

                // Baseurl and theme stylesheet
                sb.AppendLine(CreateCssFileLink(cdn + "BaseStyle.css"));

                // A missing theme, or one named 'custom' in any case, falls back to the configured
                // default theme, or to 'blue' when that is empty.
                if (context.CurrentTheme != null && context.CurrentTheme.ToLower() != "custom")
                {
                    sb.AppendLine(CreateCssFileLink(cdn + context.CurrentTheme + "/theme.css"));
                }
                else
                {
                    string defaultDesktopTheme = reader.ReadString("Common.Web.Desktop.DefaultTheme");
                    if (string.IsNullOrEmpty(defaultDesktopTheme))
                    {
                        defaultDesktopTheme = "blue";
                    }
                    sb.AppendLine(CreateCssFileLink(cdn + defaultDesktopTheme + "/theme.css"));
                }
            }


            // stylesheets locally in root directory
            sb.AppendLine(CreateCssFileLink("CSS/application.css"));

            // 1 stylesheet step up
            sb.AppendLine(CreateCssFileLink("../CSS/application.css"));

            // 2 stylesheets steps up
            sb.AppendLine(CreateCssFileLink("../../CSS/application.css"));
         
            // Requires a current HTTP request with session state, since both Request and Session
            // are read.
            HttpContext HCtx = HttpContext.Current;

            // custom stylesheet
            
            if (!String.IsNullOrEmpty(HCtx.Request.QueryString["CustomCssFileUrl"]) && IsLocalCssUrl(HCtx.Request.QueryString["CustomCssFileUrl"]))
                HCtx.Session["CustomCssFileUrl"] = HCtx.Request.QueryString["CustomCssFileUrl"];

            // A custom stylesheet from the query string must pass IsLocalCssUrl and is then stored
            // in session, so it persists for later requests; a session value takes precedence over
            // Common.Web.CustomCssFileUrl from configuration.
            if (HCtx.Session["CustomCssFileUrl"] != null)
                sb.AppendLine(CreateCssFileLink(HCtx.Session["CustomCssFileUrl"].ToString()));

            else if (reader.ContainsKey("Common.Web.CustomCssFileUrl"))
            {
                customCssFileUrl = reader.ReadString("Common.Web.CustomCssFileUrl");
                if (!string.IsNullOrEmpty(customCssFileUrl))
                {
                    sb.AppendLine(CreateCssFileLink(customCssFileUrl));
                }
            }
            return sb.ToString();
        }

        private static bool IsLocalCssUrl(string url)
        {
            // Rejects URLs starting with two slashes in any mix of '/' and '\', which would point
            // at another host, then accepts only well-formed relative URIs: 'css/a.css' passes,
            // while '//host/a.css' and absolute URLs do not.
            if (url.Length > 1 && (url[0] == '/' || url[0] == '\\') && (url[1] == '/' || url[1] == '\\'))
                return false;
            return Uri.IsWellFormedUriString(url, UriKind.Relative);
        }

        private static string CreateCssFileLink(string cssUrl)
        {
            // The URL is attribute-encoded so quotes or ampersands in it cannot break out of the
            // href.
            return string.Format("<link href=\"{0}\" rel=\"stylesheet\" type=\"text/css\" />", HttpUtility.HtmlAttributeEncode(cssUrl));
        }
    }
}

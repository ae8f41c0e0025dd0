/*
 * Renders a self-contained HTML error page straight into the response. Every ReturnError overload
 * ends in the five-argument form, which logs the error to obtain a correlation ID when none is
 * supplied, writes the page, clears the server error and ends the response. The page hides a
 * loading overlay left in the top window, shows the header and message, and holds a hidden
 * stack-trace panel that typing STACK reveals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;

namespace PRIVITIA.Welfare.Common.Web
{
    public class ErrorPage
    {
        protected string m_correlationID = string.Empty;

        /// <summary>
        /// Shows an error message
        /// </summary>
        /// <param name="e">
        /// The exception object. If the exception object is passed as well - then it will be logged to Syslog. Otherwise just ReportError will be executed
        /// </param>
        /// <param name="message"></param>
        public static void ReturnError(IHttpContext context, Exception e, string message)
        {
            ReturnError(context, e, message, string.Empty, string.Empty);
        }
        /// <summary>
        /// Shows an error message
        /// </summary>
        /// <param name="e">
        /// The exception object. If the exception object is passed as well - then it will be logged to Syslog. Otherwise just ReportError will be executed
        /// </param>
        /// <param name="message"></param>
        /// <param name="headerText"></param>
        public static void ReturnError(IHttpContext context, Exception e, string message, string headerText)
        {
            ReturnError(context, e, message, headerText, string.Empty);
        }
        /// <summary>
        /// Shows an error message
        /// 
        /// e - the exception - this is needed for logging the error, because we need to know the stacktrace
        ///     this happens only if the exception instanceObject !=null.
        /// </summary>
        public static void ReturnError(Exception e, string message, string headerText)
        {
            // Uses the live HttpContext; the other overloads take an IHttpContext, so they can
            // also run against another implementation.
            ReturnError(new HttpContextWrap(HttpContext.Current), e, message, headerText, string.Empty);
        }
        public static void ReturnError(IHttpContext context, Exception e, string message, string headerText, string correlationID)
        {
            try
            {
                // Logging happens only when no correlationID is supplied; if it throws, the ID
                // stays empty and the page omits that line.
                if (string.IsNullOrEmpty(correlationID))
                {
                    correlationID = LogError(context, e, message);
                }
            }
            catch { }

            context.Response.Write(FormatErrorMessage(context, e, headerText, message, correlationID));
            // ClearError stops ASP.NET from handling the exception further, and End stops the
            // request so nothing is written after the error page.
            context.Server.ClearError();
            context.Response.End();
        }

        protected static string LogError(IHttpContext context, Exception e, string message)
        {
            Diagnostics.SysLog log;
            // The ExecutionContext may be absent from Items, in which case null is passed to
            // SysLog.
            var executionContext = (ExecutionContext)context.Items["PRIVITIA.Welfare.UserContext"];
            log = new Diagnostics.SysLog("Errorpage", executionContext);
            // The string returned by ReportError becomes the correlation ID printed at the bottom
            // of the page.
            if (e == null)
            {
                return log.ReportError(message);
            }
            else
            {
                return log.ReportError(message, e);
            }
        }
        
        protected static string FormatErrorMessage(IHttpContext context, Exception e, string headerText, string message, string correlationID)
        {
            StringBuilder screenmessage = new StringBuilder();

            screenmessage.Append("<html style='height:100%'><head>                                                           \n");
            screenmessage.Append("<script language='javascript' type='text/javascript'>                                         \n");
            screenmessage.Append("// <![CDATA[  \n");
            // Hides the loading overlay that desktop pages show in the top window on unload;
            // errors, for example when it does not exist, are ignored.
            screenmessage.Append("try{top.HideDisabledLayer()}catch(er){};                               \n");
            // Each keydown appends its character to contKey, which starts as a single space.
            // Letter key codes are upper case, so typing s-t-a-c-k yields ' STACK' at index 1,
            // which is above 0; the stack panel appears and the buffer resets. The buffer also
            // resets once it reaches 20 characters.
            screenmessage.Append("var mykey, contKey;                                                    \n");
            screenmessage.Append("contKey=' ';                                                           \n");
            screenmessage.Append("if (window.Event)                                                      \n");
            screenmessage.Append("  document.captureEvents(Event.KEYDOWN);                               \n");
            screenmessage.Append("document.onkeydown = myKeyDown;                                        \n");

            screenmessage.Append("function myKeyDown(e)                                                  \n");
            screenmessage.Append("{                                                                      \n");
            // Branches on window.Event to take the key code either from e.which or from the global
            // event.keyCode.
            screenmessage.Append("  if (window.Event)                                                    \n");
            screenmessage.Append("    mykey = e.which;                                                   \n");
            screenmessage.Append("  else                                                                 \n");
            screenmessage.Append("    mykey = event.keyCode                                              \n");
            screenmessage.Append("  mykey = String.fromCharCode(mykey);                                  \n");
            screenmessage.Append("  contKey = contKey + mykey                                            \n");
            screenmessage.Append(" if(contKey.indexOf('STACK')>0)                                        \n");
            screenmessage.Append("  {                                                                    \n");
            screenmessage.Append("    contKey=' ';                                                       \n");
            screenmessage.Append("    document.getElementById('StackPanel').style.display='inline';      \n");
            screenmessage.Append("  }                                                                    \n");
            screenmessage.Append(" if(contKey.length >= 20)                                              \n");
            screenmessage.Append("    contKey=' ';                                                       \n");
            screenmessage.Append("}                                                                      \n");
            screenmessage.Append("// ]]>                                                                   \n");
            screenmessage.Append("</script></head>                                                       \n");
            screenmessage.Append("<body style='height:100%; padding-left:10px; background-position:bottom right; background-image:url(PRIVITIA.Welfare.Common.Web.Controls.Resource.aspx?Resource=warning.jpg); background-repeat:no-repeat'>\n");
            screenmessage.Append("<div style='max-width:400px; font-family:verdana; font-size:x-small; color:Orange;'>\n");
            if (!string.IsNullOrEmpty(headerText))
            { screenmessage.Append(headerText); }
            // The message always follows a line break, even without header text.
            screenmessage.Append("<br />" + message);
            screenmessage.Append("</div>\n");
            screenmessage.Append("<div id='StackPanel' style='margin:10px; max-width:800px; font-size:xx-small; font-family:verdana; position:absolute; display:none; border:solid 1px Silver; filter:alpha(opacity=80); padding:20px; background-color:#EEEEEE;'>");
            screenmessage.Append(" <a href='#' style='float:right;' onclick='document.getElementById(\"StackPanel\").style.display=\"none\"; return false;'>Close</a>");
            try
            {
                // Stack details are written only for a non-null exception while the application
                // runs with debugging enabled; otherwise the panel holds just the Close link.
                if (e != null && HttpContext.Current != null && HttpContext.Current.IsDebuggingEnabled)
                {
                    screenmessage.Append(" <p>" + HttpUtility.HtmlEncode(e.StackTrace.ToString()) + "</p>");
                    screenmessage.Append(" <p>Source: " + HttpUtility.HtmlEncode(e.Source.ToString()) + "</p>");
                }
            }
            catch
            {
                // Reached if StackTrace or Source is null, for example for an exception that was
                // never thrown; the trace paragraph may already be present when only Source fails.
                screenmessage.Append(" <p>Stack unavailable</p>");
            }
            screenmessage.Append("</div>\n");
            screenmessage.Append("<p><span style='float:left; border-top:dotted 1px Silver; font-family:verdana; font-size:x-small; color:Silver; background-color:White;'>\n");
            // The footer shows the request's timestamp and, when known, the correlation ID from
            // logging.
            screenmessage.Append(context.Timestamp + "\n");
            if(!string.IsNullOrEmpty(correlationID))
            {
                screenmessage.Append("<br />" + correlationID + "\n");
            }
            screenmessage.Append("</span></p>\n");
            screenmessage.Append("</body></html>\n");

            return screenmessage.ToString();
        }
    }
}

/*
 * Turns an exception into a SoapException and never returns normally. It builds a SOAP fault
 * detail element holding the exception type, message and stack trace, logs through SysLog, and
 * throws. An EntityException also gets its ErrorId as ExceptionCode, is logged as information and
 * becomes a client fault. Any other exception is logged as an error and becomes a server fault. In
 * both cases, the current request URL is the fault actor.
 */
using System;
using System.Xml;
using System.Web;
using System.Web.Services.Protocols;

namespace PRIVITIA.Welfare.Common.Web.Services
{
    public class SoapExceptionHandler
    {
        /// <summary>
        /// Promote the exception to a SOAP Exception
        /// </summary>
        /// <param name="e">Exception that should be promoted</param>
        public static void Promote(Exception e)
        {
            // The one-argument form logs with a new ExecutionContext.
            SoapExceptionHandler.Promote(e, new ExecutionContext());
        }

        /// <summary>
        /// Promote the exception to a SOAP Exception
        /// </summary>
        /// <param name="e">Exception that should be promoted</param>
        /// <param name="context">Context for the exception</param>
        public static void Promote(Exception e, ExecutionContext context)
        {
            XmlDocument detailDoc = new XmlDocument();
            // The detail node takes its name and namespace from SoapException.DetailElementName,
            // so the fault carries it as the standard detail element; a standalone XmlDocument is
            // needed only to create the nodes.
            XmlNode detailNode = detailDoc.CreateNode(XmlNodeType.Element, SoapException.DetailElementName.Name, SoapException.DetailElementName.Namespace);

            XmlNode exceptionType = detailDoc.CreateNode(XmlNodeType.Element, "ExceptionType", SoapException.DetailElementName.Namespace);
            exceptionType.InnerText = e.GetType().ToString();
            detailNode.AppendChild(exceptionType);

            XmlNode exceptionMessage = detailDoc.CreateNode(XmlNodeType.Element, "ExceptionMessage", SoapException.DetailElementName.Namespace);
            exceptionMessage.InnerText = e.Message;
            detailNode.AppendChild(exceptionMessage);

            // ExceptionTrace is put in a different namespace from its sibling elements, so a
            // client reading it must ask for that namespace.
            XmlNode exceptionTrace = detailDoc.CreateNode(XmlNodeType.Element, "ExceptionTrace", "http://www.vendor.example/welfare");
            exceptionTrace.InnerText = e.StackTrace;
            detailNode.AppendChild(exceptionTrace);

            XmlQualifiedName duplicateType = new XmlQualifiedName("Duplicate", "http://www.vendor.example/welfare");

            // The is test means subclasses of EntityException take this branch too.
            if (e is PRIVITIA.Welfare.Common.EntityException)
            {
                PRIVITIA.Welfare.Common.EntityException customException = (PRIVITIA.Welfare.Common.EntityException)e;

                XmlNode exceptionCode = detailDoc.CreateNode(XmlNodeType.Element, "ExceptionCode", SoapException.DetailElementName.Namespace);
                exceptionCode.InnerText = customException.ErrorId.ToString();
                detailNode.AppendChild(exceptionCode);

                new PRIVITIA.Welfare.Common.Diagnostics.SysLog("SoapExceptionHandler", context).ReportInformation(e.Message, e);

                // The exception message becomes the fault string, and HttpContext.Current supplies
                // the actor, so this path expects to run inside a web request.
                throw new SoapException(e.Message, SoapException.ClientFaultCode, HttpContext.Current.Request.Url.AbsoluteUri, detailNode);
            }
            else
            {
                new PRIVITIA.Welfare.Common.Diagnostics.SysLog("SoapExceptionHandler", context).ReportError(e.Message, e);

                throw new SoapException(e.Message, SoapException.ServerFaultCode, HttpContext.Current.Request.Url.AbsoluteUri, detailNode);
            }
        }
    }
}

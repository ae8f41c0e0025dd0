/*
 * Wraps HttpProxyModuleHandler as an ASP.NET module. Init, Dispose and diagnostics are passed on
 * to the handler, with Init going through an HttpApplicationWrap, and the handler's logout event
 * is relayed to this module's subscribers. The configuration classes describe a public and a
 * private port and two trust lists whose XML element names are set by serialization attributes.
 * Each Trust carries an IP, a customer, an original path, an issuer and a set of header values.
 * HeaderModule separately makes sure each request has an X-UID header, taken from the person id in
 * the context items.
 */
using System;
using System.Collections.Generic;
using System.Web;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using System.Web.Configuration;
using System.Runtime.CompilerServices;
using PRIVITIA.Welfare.Common.ServiceModel;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class HttpProxyModule : IHttpModule, IHasDiagnostics
    {
        /// <summary>
        /// One handler per module instance, built with a helper named "HttpProxyModule".
        /// </summary>
        HttpProxyModuleHandler m_handler = new HttpProxyModuleHandler(new HttpModuleHelper("HttpProxyModule"));

        public void Dispose()
        {
            m_handler.Dispose();
        }

        public delegate void LogoutEventHandler(object sender, EventArgs args);

        public event LogoutEventHandler Logout;

        public void Init(HttpApplication context)
        {
            HttpApplicationWrap wrap = new HttpApplicationWrap(context);
            // The relay is attached before the handler's Init, so it is in place before the
            // handler is hooked into the application.
            m_handler.Logout += new HttpProxyModule.LogoutEventHandler(LogoutDispatch);
            m_handler.Init(wrap);
        }

        private void LogoutDispatch(object sender, EventArgs e)
        {
            // Subscriber exceptions are logged under "HttpProxy Module" and swallowed, so they do
            // not reach the handler that raised the event. With no subscribers nothing happens,
            // unlike IdentityPortalModule, which then calls the handler's own logout.
            if (Logout != null)
            {
                try
                {
                    Logout(this, new EventArgs());
                }
                catch (Exception ex)
                {
                    SecurityLog log = new SecurityLog("HttpProxy Module", string.Empty);
                    log.ReportError(ex.Message, ex);
                }
            }
        }

        public void PerformDiagnostics(DiagnosticsResult result)
        {
            m_handler.PerformDiagnostics(result);
        }
        
    }

    //
    // Represents a Proxy configuration
    //
    public class HttpProxyModuleConfiguration
    {
        /// <summary>
        /// The lists and ports start empty rather than null, so a configuration that leaves them
        /// out still deserializes to usable empty values.
        /// </summary>
        private List<Trust> m_privateTrustList = new List<Trust>();
        private List<Trust> m_publicTrustList = new List<Trust>();
        private string m_privatePort = string.Empty;
        private string m_publicPort = string.Empty;

        public string PublicPort
        {
            get
            {
                return m_publicPort;
            }
            set
            {
                m_publicPort = value;
            }
        }

        public string PrivatePort
        {
            get
            {
                return m_privatePort;
            }
            set
            {
                m_privatePort = value;
            }
        }

        /// <summary>
        /// Serializes as a PublicTrustList element with one Trust element per entry.
        /// PrivateTrustList below uses the same item name under its own element.
        /// </summary>
        [System.Xml.Serialization.XmlArray("PublicTrustList")]
        [System.Xml.Serialization.XmlArrayItem("Trust", typeof(Trust))]
        public List<Trust> PublicTrustList
        {
            get
            {
                return m_publicTrustList;
            }
            set
            {
                m_publicTrustList = value;
            }
        }

        [System.Xml.Serialization.XmlArray("PrivateTrustList")]
        [System.Xml.Serialization.XmlArrayItem("Trust", typeof(Trust))]
        public List<Trust> PrivateTrustList
        {
            get
            {
                return m_privateTrustList;
            }
            set
            {
                m_privateTrustList = value;
            }
        }
    }
    public class Trust
    {
        private string m_IP = string.Empty;
        private string m_customer = string.Empty;
        private string m_originalPath = string.Empty;
        private string m_issuer = string.Empty;
        /// <summary>
        /// Each Trust gets its own HttpHeader instance, with all four values starting as empty
        /// strings.
        /// </summary>
        private HttpHeader m_headerNames = new HttpHeader();

        public string OriginalPath
        {
            get
            {
                return m_originalPath;
            }
            set
            {
                m_originalPath = value;
            }
        }

        public string Customer
        {
            get
            {
                return m_customer;
            }
            set
            {
                m_customer = value;
            }
        }

        public string IP
        {
            get
            {
                return m_IP;
            }
            set
            {
                m_IP = value;
            }
        }

        public string Issuer
        {
            get
            {
                return m_issuer;
            }
            set
            {
                m_issuer = value;
            }
        }

        public HttpHeader HttpHeader
        {
            get
            {
                return m_headerNames;
            }
            set
            {
                m_headerNames = value;
            }
        }
    }

    public class HttpHeader
    {
        private string personID = string.Empty;
        private string actor = string.Empty;
        private string network = string.Empty;
        private string method = string.Empty;
        
        public string Method
        {
            get
            {
                return method;
            }
            set
            {
                method = value;
            }
        }

        public string PersonID
        {
            get
            {
                return personID;
            }
            set
            {
                personID = value;
            }
        }

        public string Actor
        {
            get
            {
                return actor;
            }
            set
            {
                actor = value;
            }
        }

        public string Network
        {
            get
            {
                return network;
            }
            set
            {
                network = value;
            }
        }
    }

    /// <summary>
    /// Expects the person id to be in Items under the user context PersonId key by BeginRequest.
    /// </summary>
    internal class HeaderModule : IHttpModule
    {
        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            context.BeginRequest += new EventHandler(OnBeginRequest);
        }

        private void OnBeginRequest(object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;
            HttpContext context = application.Context;
            string personId = (string)context.Items["PRIVITIA.Welfare.UserContext.PersonId"];
            // GetValues returns null when the header is absent, and the check below treats that
            // the same as an empty array.
            string[] headerList = context.Request.Headers.GetValues("X-UID");

            if (string.IsNullOrEmpty(personId))
                ErrorPage.ReturnError(null, "No username found", "No username found");

            // An X-UID header the client already sent is left as it is; only a missing header is
            // filled from the context person id.
            if (headerList == null || headerList.Length == 0)
                context.Request.Headers.Add("X-UID", personId);
        }


    }

}

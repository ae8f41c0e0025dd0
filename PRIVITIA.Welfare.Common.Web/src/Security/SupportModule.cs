/*
 * Authenticates support requests by client certificate and publishes a configured identity into
 * the request items. SupportModule is the ASP.NET module that wraps the application and forwards
 * Init, Dispose and diagnostics to SupportModuleHandler. Init loads SupportModuleConfiguration for
 * the helper's domain and only then subscribes OnBeginRequest. On each request the handler reuses
 * properties cached under its type name plus the session id. Otherwise it validates the
 * certificate issuer, derives a display user from the subject and stores the properties in
 * HttpContext items; on a request without a session cookie it also caches and logs them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Security;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Configuration;
namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class SupportModule : IHttpModule, IHasDiagnostics
    {
        /// <summary>
        /// All request handling lives in the handler, which sees the pipeline only through the
        /// IHttpModuleHelper and IHttpApplication abstractions.
        /// </summary>
        private SupportModuleHandler m_handler = new SupportModuleHandler(new HttpModuleHelper("SupportModule"));

        public void Dispose()
        {
            m_handler.Dispose();
        }

        public void Init(HttpApplication context)
        {
            // HttpApplicationWrap adapts the real HttpApplication so the handler can subscribe to
            // BeginRequest through IHttpApplication.
            HttpApplicationWrap applicationHelper = new HttpApplicationWrap(context);
            m_handler.Init(applicationHelper);
        }

        public void PerformDiagnostics(DiagnosticsResult result)
        {
            m_handler.PerformDiagnostics(result);
        }
    }

    /// <summary>
    /// Deserialized from domain configuration. User becomes both the PersonId and the part after
    /// "as" in UserId, Actor is copied into the properties, and each value defaults to the empty
    /// string.
    /// </summary>
    public class SupportModuleConfiguration
    {

        private string m_user = string.Empty;
        private string m_actor = string.Empty;
        private string m_domain = string.Empty;

        public string User
        {
            get { return m_user; }
            set { m_user = value; }
        }

        public string Actor
        {
            get { return m_actor; }
            set { m_actor = value; }
        }

        public string Domain
        {
            get { return m_domain; }
            set { m_domain = value; }
        }
    }

    public class SupportModuleHandler
    {

        private SupportModuleConfiguration m_config;

        private IHttpModuleHelper m_helper;

        public SupportModuleHandler(IHttpModuleHelper helper)
        {
            m_helper = helper;
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Throws when configuration is not initialized, so the module cannot start without it.
        /// Because the subscription comes after the load, OnBeginRequest never runs while m_config
        /// is unset.
        /// </summary>
        public void Init(IHttpApplication context)
        {

            if (ConfigurationManager.IsInitialized)
            {
                ConfigurationSerializer serializer = new ConfigurationSerializer(typeof(SupportModuleConfiguration), ConfigurationManager.GetDomain(m_helper.Domain));
                m_config = (SupportModuleConfiguration)serializer.Deserialize("Common.Web.IDP.HttpModules.SupportModuleConfiguration");
            }
            else
            {
                throw new SystemException("No setting for module config file");
            }


            context.BeginRequest += new EventHandler(OnBeginRequest);

        }

        public void PerformDiagnostics(DiagnosticsResult result)
        { }



        private void OnBeginRequest(object sender, EventArgs e)
        {

            IHttpContext context = m_helper.CurrentHttpContext;

            X509Certificate2 cert;

            Dictionary<string, string> cacheValue = null;

            // The key is the handler's type name followed by the session id, so each session has
            // its own cache entry.
            StringBuilder cacheKey = new StringBuilder(this.GetType().Name);

            cacheKey.Append(m_helper.SessionId);

            // A cache hit restores both item entries and skips all certificate checks; the cached
            // dictionary must contain PersonId.
            if (m_helper.TryGetCacheValue<Dictionary<string, string>>(cacheKey.ToString(), out cacheValue))
            {
                context.Items["PRIVITIA.Welfare.UserContext.Properties"] = cacheValue;
                context.Items["PRIVITIA.Welfare.UserContext.PersonId"] = cacheValue["PersonId"];
                return;
            }


            // If reading the certificate raises SecurityException, the request continues without
            // any user context items from this module.
            try
            {
                cert = context.Request.X509Certificate2;
            }
            catch (SecurityException)
            { return; }

            PRIVITIA.Welfare.Common.Security.X509Helper helper = new PRIVITIA.Welfare.Common.Security.X509Helper(cert);

            try
            {
                // The certificate must chain to this fixed issuer name. Failures are reported to
                // the security log and rethrown as CommonException.
                helper.AssertValid("CN=Example Root CA, O=Example Organization AB, OU=Example Unit, L=Example City, C=SE");
            }
            catch (SecurityException ex)
            {
                var log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
                throw new CommonException(ex.Message, log.ReportError("Certificate validation error", ex));
            }

            string user = cert.Subject;

            if (user == null)
            {
                var log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
                throw new CommonException("Subject in cert is null", log.ReportError("Subject in cert is null"));
            }

            // Takes the first comma-separated part of the subject and splits it once on '=', e.g.
            // "CN=Support Agent, O=Org" gives ["CN", "Support Agent"]. Any further '=' stays in
            // the value, and a part with no '=' yields one element, which is rejected below.
            string[] userStringArray = user.Split(',')[0].Split(new[] { '=' }, 2);

            if (userStringArray.Length < 2)
            {
                var log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
                throw new CommonException("Subject in cert wrong format", log.ReportError("Subject in cert wrong format"));
            }

            // For example "Support Agent as " followed by the configured User, so the certificate
            // holder is recorded together with the identity they act as.
            user = userStringArray[1] + " as " + m_config.User;



            Dictionary<string, string> properties = new Dictionary<string, string>();


            properties.Add("PersonId", m_config.User);
            properties.Add("UserId", user);

            properties.Add("Actor", m_config.Actor);
            properties.Add("Domain", m_helper.Domain);


            // set the things so that the MAK stuff can read the parameters
            context.Items["PRIVITIA.Welfare.UserContext.Properties"] = properties;
            // Readers of these item keys see PersonId set to the configured User, not to the
            // certificate subject.
            context.Items["PRIVITIA.Welfare.UserContext.PersonId"] = m_config.User;


            // Only a request without an ASP.NET session cookie caches the properties and writes
            // the logon record. Later requests that carry the cookie neither re-cache nor re-log
            // here.
            if (context.Request.Cookies["ASP.NET_SessionId"] == null)
            {
                m_helper.AddToCache(cacheKey.ToString(), properties);

                var log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);

                log.AddInformation("Domain", properties["Domain"]);
                log.AddInformation("PersonId", properties["PersonId"]);
                log.AddInformation("Actor", properties["Actor"]);

                log.ReportInformation(properties["UserId"] + " successfully logged on");
            }


        }
    }

}

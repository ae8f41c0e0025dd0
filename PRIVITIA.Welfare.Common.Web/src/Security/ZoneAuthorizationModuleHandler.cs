/*
 * Restricts which URLs a user may reach, based on how they authenticated and where they connect
 * from. On BeginRequest for non-service URLs, the handler reads the user properties placed earlier
 * in HttpContext items. It then checks whether zone checks are activated for the user's actor in
 * the domain configuration and, if so, loads that actor's zone list. The request passes when any
 * zone accepts the URL at a classification built from MethodTypeID and NetTypeID. Otherwise a
 * configured HTML page is written and the request is completed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.Web;
using PRIVITIA.Welfare.Common.Net;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Configuration;
using Welfare.Common.Web;
using PRIVITIA.Welfare.Common.Formatters;
namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class ZoneAuthorizationModuleHandler : IHasDiagnostics
    {
        IHttpModuleHelper m_helper;
        
        public ZoneAuthorizationModuleHandler(IHttpModuleHelper helper)
        {
            m_helper = helper;
        }

        public void Dispose()
        { }

        public void Init(IHttpApplication application)
        {
            application.BeginRequest += new EventHandler(OnBeginRequest);
        }

        private void OnBeginRequest(object sender, EventArgs e)
        {
            

            //If we want to run this module or not for the service infrastrukture
            if (HttpModuleBase.IsServiceCall(m_helper.CurrentHttpContext.Request.Url))
                return;
            
            
            // The properties dictionary must already be in the items and must contain Actor;
            // Domain is optional and falls back to the helper's domain.
            Dictionary<string, string> properties = (Dictionary<string, string>)m_helper.CurrentHttpContext.Items["PRIVITIA.Welfare.UserContext.Properties"];
            
            ConfigurationReader configReader;
            List<Zone> zones=null;
            string domain;
            
            if (properties.ContainsKey("Domain"))
            {
                // Diacritics are removed so the configuration lookup uses the plain-letter form of
                // the domain.
                domain = RemoveDiacritics.Remove(properties["Domain"]);                              
            }
            else
            {
                domain = RemoveDiacritics.Remove(m_helper.Domain);                              
            }          
            // Stays "false" when configuration is not initialized, which leaves zone checks off.
            // The comparison below ignores case, so "True" also activates them.
            string Activated = "false";
            if (ConfigurationManager.IsInitialized)
            {
                configReader = ConfigurationManager.GetReader(domain);
                Activated = configReader.ReadString("Common.Web.IDP.HttpModules.ZoneAuthorizationModuleConfiguration."+ properties["Actor"] + ".Activated");
            }


            if (Activated.Equals("true", StringComparison.OrdinalIgnoreCase))
            {

                (new SysLog(m_helper.CurrentModule, domain)).ReportDebug("SecurityZones activated.");
                // Zones are read fresh from configuration on every activated request.
                zones = ReadZoneList(domain, properties["Actor"]);

                if (!IsValidZone(zones, m_helper.CurrentHttpContext))
                {
                    Redirect(m_helper.CurrentHttpContext, domain, properties["Actor"]);
                    // Redirect has already written and ended the response; CompleteRequest then
                    // skips the remaining pipeline events.
                    m_helper.ApplicationCompleteRequest();                   
                }                
            }
        }

        /// <summary>
        /// Writes a page instead of issuing an HTTP redirect: a per-actor template whose TEXT and
        /// LINK values are set from configuration, sent as text/html in the server's default
        /// encoding.
        /// </summary>
        private void Redirect(IHttpContext context, string domain, string actor)
        { 
            string PagePath=null;
            string Text=null;
            string Link=null;
            ConfigurationReader configReader;
            
            //Redirection
            if (ConfigurationManager.IsInitialized)
            {
                configReader = ConfigurationManager.GetReader(domain);
                PagePath = configReader.ReadString("Common.Web.IDP.HttpModules.ZoneAuthorizationModuleConfiguration." + actor + ".Page");
                Text = configReader.ReadString("Common.Web.IDP.HttpModules.ZoneAuthorizationModuleConfiguration." + actor + ".PageText");
                Link= configReader.ReadString("Common.Web.IDP.HttpModules.ZoneAuthorizationModuleConfiguration." + actor + ".PageLink");
            }
            
            HtmlPage Page = new HtmlPage(PagePath);
            Page.Set("TEXT", Text);
			Page.Set("LINK", Link);
            
            context.Response.ContentType = "text/html";
            context.Response.ContentEncoding = Encoding.Default;
            context.Response.Write(Page.ToString());
			context.Response.End();           
        }        

        /// <summary>
        /// Both type ids are parsed from property strings; e.g. MethodTypeID "3" and NetTypeID "2"
        /// give SecurityClassification(3, 2). The first zone that accepts the full absolute URL
        /// wins, and an empty list yields false.
        /// </summary>
        private bool IsValidZone(List<Zone> zones, IHttpContext context)
        {
            string url= context.Request.Url.AbsoluteUri.ToString();
            Dictionary<string, string> properties = (Dictionary<string, string>)context.Items["PRIVITIA.Welfare.UserContext.Properties"];
            // Int32.Parse throws when the entry is missing or not numeric, so the authentication
            // step must have stored these ids.
            int netTypeID= Int32.Parse(properties["NetTypeID"]);
            int methodTypeID = Int32.Parse(properties["MethodTypeID"]);
            SecurityClassification classificationLevel = new SecurityClassification(methodTypeID,netTypeID);
            
            foreach (Zone zone in zones)
            {
                if (zone.isValid(url, classificationLevel))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The configuration path is the module key followed by "." and the actor. This method
        /// throws when configuration is not initialized.
        /// </summary>
        private List<Zone> ReadZoneList(string domain, string actor)
        {
            ZoneAuthorizationModuleConfiguration config;
            List<Zone> zoneList = new List<Zone>();
                
            //read config file
            if (ConfigurationManager.IsInitialized)
            {
                ConfigurationSerializer serializer = new ConfigurationSerializer(typeof(ZoneAuthorizationModuleConfiguration), ConfigurationManager.GetDomain(domain));
                config = (ZoneAuthorizationModuleConfiguration)serializer.Deserialize("Common.Web.IDP.HttpModules.ZoneAuthorizationModuleConfiguration."+actor);
            }
            else
            {
                throw new SystemException("No setting for module config file");
            }
              
            foreach (ZoneConfig configZone in config.ZoneList)
            {
                // Each configured entry becomes a Zone in file order, which is the order
                // IsValidZone tests them.
                Zone zone= new Zone(configZone.Uri, configZone.SecurityLevel);
                zoneList.Add(zone);
            }
            return zoneList;
        }

        public void PerformDiagnostics(DiagnosticsResult result)
        {
        }
    }

    /// <summary>
    /// Maps XML in the shape ZoneList with Zone children, each deserialized into a ZoneConfig whose
    /// Uri and SecurityLevel stay empty strings when absent.
    /// </summary>
    class ZoneAuthorizationModuleConfiguration
    {
        private List<ZoneConfig> m_zoneList = new List<ZoneConfig>();
        [XmlArray("ZoneList")]
        [XmlArrayItem("Zone", typeof(ZoneConfig))]
        public List<ZoneConfig> ZoneList
        {
            get { return m_zoneList; }
            set { m_zoneList = value; }
        }
    }

    class ZoneConfig
    {
        private string uri=string.Empty;

        public string Uri
        {
            get { return uri; }
            set { uri = value; }
        }

        private string securityLevel=string.Empty;

        public string SecurityLevel
        {
            get { return securityLevel; }
            set { securityLevel = value; }
        }
    }
}

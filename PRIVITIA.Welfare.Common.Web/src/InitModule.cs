/*
 * Reads an HTML page from a configured file once, when the module starts. On every request it
 * checks one configured query-string parameter against one configured value. On a match it writes
 * that page as the whole response and ends the request. Setting keys that are missing or empty
 * fall back to the built-in defaults, and a missing page file makes Init throw.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;

namespace PRIVITIA.Welfare.Common.Web
{
    public class InitModule : IHttpModule
    {
        /// <summary>
        /// Filled once in Init and then only read, so every request handled by this module instance
        /// sends the same text.
        /// </summary>
        private string m_busyResponse;

        private string m_triggerName;
        private string m_triggerValue;

        public void Dispose()
        {
        }

        public void Init(HttpApplication app)
        {
            app.BeginRequest += BeginRequest;

            m_triggerName = GetModuleConfiguration("InitModule.trigger.name", "xinit");
            m_triggerValue = GetModuleConfiguration("InitModule.trigger.value", "true");

            string moduleConfigurationFile = GetModuleConfiguration("InitModule.path", "InitModule.html");
            moduleConfigurationFile = Path.Combine(HttpRuntime.AppDomainAppPath, moduleConfigurationFile);

            // A relative path is taken against the application folder, not the process's current directory.
            if (!File.Exists(moduleConfigurationFile))
            {
                throw new Exception("Could not load " + moduleConfigurationFile + ", please check configuration!");
            }

            using (StreamReader reader = new StreamReader(moduleConfigurationFile))
            {
                m_busyResponse = reader.ReadToEnd();
            }
        }

        private string GetModuleConfiguration(string key, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            // An empty setting counts as absent, so a key set to "" still yields the default.
            if (string.IsNullOrEmpty(value))
            {
                value = defaultValue;
            }
            return value;
        }

        private void BeginRequest(object sender, EventArgs args)
        {
            HttpApplication app = (HttpApplication)sender;

            // Uses an exact, case-sensitive match, and a missing parameter gives null, which never
            // matches. With the defaults, "?xinit=true" matches but "?xinit=True" does not.
            if (app.Request.QueryString[m_triggerName] == m_triggerValue)
            {
                app.Response.Write(m_busyResponse);

                // Skips the remaining pipeline events and the handler, so the client gets only the
                // page.
                app.CompleteRequest();

            }
        }
    }
}

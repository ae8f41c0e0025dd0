/*
 * Reads one domain's TSS database settings from an XML file and writes them to the configuration
 * store. The seven Common.Databases.TSS keys are first written empty through the global writer and
 * then with the file's values under the domain's meta domain. Settings come from
 * //tss/database/domains/<domain>/<setting>, where missing elements read as empty strings and the
 * two passwords are HTML-decoded. Any error loading or reading the file is logged and reported as
 * a generic exception before anything is written.
 */
using System;
using System.Xml;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class AddTssConfigToMetaAction
    {
        private readonly IInstallContext _installContext;

        public AddTssConfigToMetaAction(IInstallContext installContext)
        {
            _installContext = installContext;
        }


        /// <summary>
        /// domain names the element under domains in the XML and, through GetMetaDomain, the
        /// configuration domain that receives the values.
        /// </summary>
        public void WriteTssConfigToMeta(string domain, string tssConfigPath)
        {
            string metaDomain = InstallationParametersUtil.GetMetaDomain(_installContext.InstallationParameters, domain);
            _installContext.Log.TraceMsg(LogEventType.Information,
                $"Write TSS database configuration to Metaservice(tssdomain={domain}, metadomain={metaDomain}).");


            var databaseSettings = DatabaseSettings.Read(tssConfigPath, domain, _installContext.Log);
            // Read has already logged the cause before returning null; this exception stops the
            // method before either writer is used.
            if (databaseSettings == null)
            {
                throw new Exception("Failed to write TSS configuration to meta service!");
            }

            // The "*" writer is the global scope. Its values are flushed first and the domain
            // values second.
            Welfare.Common.Configuration.IConfigurationWriter globalConfigurationWriter = _installContext.ConfigurationManager.GetWriter("*");
            Welfare.Common.Configuration.IConfigurationWriter domainConfigurationWriter = _installContext.ConfigurationManager.GetWriter(metaDomain);

            // Global keys are set to empty strings rather than removed, so blank global entries
            // exist beside the domain-specific ones.
            globalConfigurationWriter.AddValue("*-*", Welfare.Common.Contracts.MetaService.V1.State.NotVersioned,
                "Common.Databases.TSS.Source", "");
            globalConfigurationWriter.AddValue("*-*", Welfare.Common.Contracts.MetaService.V1.State.NotVersioned,
                "Common.Databases.TSS.Name", "");
            globalConfigurationWriter.AddValue("*-*", Welfare.Common.Contracts.MetaService.V1.State.NotVersioned,
                "Common.Databases.TSS.Schema", "");
            globalConfigurationWriter.AddValue("*-*", Welfare.Common.Contracts.MetaService.V1.State.NotVersioned,
                "Common.Databases.TSS.ApplicationUser", "");
            globalConfigurationWriter.AddValue("*-*", Welfare.Common.Contracts.MetaService.V1.State.NotVersioned,
                "Common.Databases.TSS.ApplicationPassword", "");
            globalConfigurationWriter.AddValue("*-*", Welfare.Common.Contracts.MetaService.V1.State.NotVersioned,
                "Common.Databases.TSS.InstallationUser", "");
            globalConfigurationWriter.AddValue("*-*", Welfare.Common.Contracts.MetaService.V1.State.NotVersioned,
                "Common.Databases.TSS.InstallationPassword", "");
            
            globalConfigurationWriter.Flush();
            
            domainConfigurationWriter.AddValue("*-*", Welfare.Common.Contracts.MetaService.V1.State.NotVersioned, 
                "Common.Databases.TSS.Source", databaseSettings.Server);
            domainConfigurationWriter.AddValue("*-*", Welfare.Common.Contracts.MetaService.V1.State.NotVersioned, 
                "Common.Databases.TSS.Name", databaseSettings.Name);
            domainConfigurationWriter.AddValue("*-*", Welfare.Common.Contracts.MetaService.V1.State.NotVersioned, 
                "Common.Databases.TSS.Schema", databaseSettings.Schema);
            domainConfigurationWriter.AddValue("*-*", Welfare.Common.Contracts.MetaService.V1.State.NotVersioned, 
                "Common.Databases.TSS.ApplicationUser", databaseSettings.ApplicationUser);
            domainConfigurationWriter.AddValue("*-*", Welfare.Common.Contracts.MetaService.V1.State.NotVersioned, 
                "Common.Databases.TSS.ApplicationPassword", databaseSettings.ApplicationUserPassword);
            domainConfigurationWriter.AddValue("*-*", Welfare.Common.Contracts.MetaService.V1.State.NotVersioned, 
                "Common.Databases.TSS.InstallationUser", databaseSettings.InstallationUser);
            domainConfigurationWriter.AddValue("*-*", Welfare.Common.Contracts.MetaService.V1.State.NotVersioned, 
                "Common.Databases.TSS.InstallationPassword", databaseSettings.InstallationUserPassword);
            
            domainConfigurationWriter.Flush();
        }
        
        private class DatabaseSettings
        {
            public static DatabaseSettings Read(string tssConfigPath, string domainName, ILog log)
            {
                // One try covers both the load and every lookup, so any failure discards all
                // settings rather than returning a partial result.
                var databaseSettings = new DatabaseSettings();
                try
                {
                    var doc = new XmlDocument();
                    doc.Load(tssConfigPath);
    
                    databaseSettings.Name = GetDbParameter(doc, domainName, "name");
                    databaseSettings.Schema = GetDbParameter(doc, domainName, "schema");
                    databaseSettings.Server = GetDbParameter(doc, domainName, "server");
                    databaseSettings.ApplicationUser = GetDbParameter(doc, domainName, "applicationuser");
                    // InnerXml keeps entities encoded, so passwords are HTML-decoded: a stored
                    // a&amp;b yields a&b. The other settings are kept as read.
                    databaseSettings.ApplicationUserPassword = System.Web.HttpUtility.HtmlDecode(GetDbParameter(doc, domainName, "applicationuserpassword"));
                    databaseSettings.InstallationUser = GetDbParameter(doc, domainName, "installationuser");
                    databaseSettings.InstallationUserPassword = System.Web.HttpUtility.HtmlDecode(GetDbParameter(doc, domainName, "installationuserpassword"));
                }
                catch (Exception ex)
                {
                    var errorMessage =
                        $"Failed to read database settings from {tssConfigPath}! {ex.Message}";

                    log.TraceMsg(LogEventType.Error, errorMessage);
                    return null;
                }

                return databaseSettings;
            }

            public string Name { get; private set; }
            public string Schema { get; private set; }
            public string Server { get; private set; }
            public string ApplicationUser { get; private set; }
            public string ApplicationUserPassword { get; private set; }
            public string InstallationUser { get; private set; }
            public string InstallationUserPassword { get; private set; }
        }

        private static string GetDbParameter(XmlNode doc, string domainName, string node)
        {
            // domainName is used as an element name in the path, so each domain appears as its own
            // element under domains. Only the first match is used.
            var element = doc.SelectSingleNode(string.Format("//tss/database/domains/{0}/{1}", domainName, node));
            if (element == null)
            {
                return "";
            }
            // InnerXml returns the element's content including any child markup, with entities
            // still encoded.
            return element.InnerXml;
        }
    }
}

namespace PRIVITIA.Welfare.Common.Web.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost:9090/WS/V1/TicketResolverService.asmx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string PRIVITIA_Welfare_Common_Web_ServiceAgents_IDP_TicketResolverService {
            get {
                return ((string)(this["PRIVITIA_Welfare_Common_Web_ServiceAgents_IDP_TicketResolverService"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost:1232/PRIVITIA.Welfare.Common.ConfigurationWeb/WS/V1/AuthorizationService.as" +
            "mx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string PRIVITIA_Welfare_Common_Web_ServiceAgents_AuthorizationService_AuthorizationService {
            get {
                return ((string)(this["PRIVITIA_Welfare_Common_Web_ServiceAgents_AuthorizationService_AuthorizationService"]));
            }
        }
    }
}

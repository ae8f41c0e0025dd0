namespace PRIVITIA.Welfare.Common.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute(@"http://localhost:23611/PRIVITIA.Welfare.Common.SysLogService/WS/V1/SysLogWS.asmx")]
        public string PRIVITIA_Welfare_Common_SysLogAgent_SysLogWS {
            get {
                return ((string)(this["PRIVITIA_Welfare_Common_SysLogAgent_SysLogWS"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute(@"http://localhost:23611/PRIVITIA.Welfare.Common.SysLogService/WS/V2/SysLogAdministrationWS" +
            ".asmx")]
        public string PRIVITIA_Welfare_Common_SysLogAdminAgent_SysLogAdministrationWS {
            get {
                return ((string)(this["PRIVITIA_Welfare_Common_SysLogAdminAgent_SysLogAdministrationWS"]));
            }
        }
    }
}

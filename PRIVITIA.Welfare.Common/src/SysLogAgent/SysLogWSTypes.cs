// The types of the SysLogWS proxy (ApplicationLogging.cs) that the proxy names but that were not
// generated with it: the level, facility and result-code enums and the WriteLogItems async event types.
namespace PRIVITIA.Welfare.Common.SysLogAgent {
    using System.Xml.Serialization;

    /// <summary>
    /// Severities numbered as in syslog: lower values are more severe, with Emergency as 0.
    /// A level is active when it is not above the configured level.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://telrano.com/welfare/common/syslog/v1")]
    public enum LogLevel {
        
        /// <summary>Disables every level when set as the current level.</summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        None = -1,
        
        /// <remarks/>
        Emergency = 0,
        
        /// <remarks/>
        Alert = 1,
        
        /// <remarks/>
        Critical = 2,
        
        /// <remarks/>
        Error = 3,
        
        /// <remarks/>
        Warning = 4,
        
        /// <remarks/>
        Notice = 5,
        
        /// <remarks/>
        Information = 6,
        
        /// <remarks/>
        Debug = 7,
        
        // Other names callers use for the same values.
        /// <summary>Same value as <see cref="Emergency"/>.</summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        Fatal = Emergency,
        
        /// <summary>Same value as <see cref="Warning"/>.</summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        Warn = Warning,
        
        /// <summary>Same value as <see cref="Information"/>.</summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        Info = Information,
        
        /// <summary>Same value as <see cref="Information"/>.</summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        Informational = Information,
        
        /// <summary>Same value as <see cref="Debug"/>.</summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        Verbose = Debug,
        
        /// <summary>Same value as <see cref="Debug"/>.</summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        Trace = Debug,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://telrano.com/welfare/common/syslog/v1")]
    public enum Facility {
        
        /// <remarks/>
        Application,
        
        /// <remarks/>
        System,
        
        /// <remarks/>
        Security,
        
        /// <remarks/>
        Integration,
        
        /// <remarks/>
        Diagnostics,
        
        /// <remarks/>
        Billing,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://telrano.com/welfare/common/syslog/v1")]
    public enum SysLogResultCode {
        
        /// <remarks/>
        Success,
        
        /// <remarks/>
        SuccessWithInfo,
        
        /// <remarks/>
        Failure,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    public delegate void WriteLogItemsCompletedEventHandler(object sender, WriteLogItemsCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class WriteLogItemsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal WriteLogItemsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public SysLogResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SysLogResult)(this.results[0]));
            }
        }
    }
}

// The types of the LogWS proxy (Reference.cs) that the proxy names but that were not generated with it:
// the level enum, the typed LogDS data set and the async completed-event delegates
// (their event-args classes stand in SysLogServiceAgents.cs).
namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://logservice.example/cs/log")]
    public enum LogLevel {
        
        /// <remarks/>
        Debug,
        
        /// <remarks/>
        Info,
        
        /// <summary>Same value as <see cref="Info"/>.</summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        Information = Info,
    }
    
    /// <summary>
    /// The log records returned by GetLogWithFilter; its tables come with the data the service sends.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("LogDS")]
    public partial class LogDS : System.Data.DataSet {
        
        /// <remarks/>
        public LogDS() {
            this.DataSetName = "LogDS";
        }
        
        /// <remarks/>
        protected LogDS(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                base(info, context) {
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void LogCompletedEventHandler(object sender, LogCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void GetLogWithFilterCompletedEventHandler(object sender, GetLogWithFilterCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void ResetDBCompletedEventHandler(object sender, ResetDBCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void DeleteMessageWithIDCompletedEventHandler(object sender, DeleteMessageWithIDCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void DeleteMessageWithIDsCompletedEventHandler(object sender, DeleteMessageWithIDsCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void DeleteMessageCompletedEventHandler(object sender, DeleteMessageCompletedEventArgs e);
}

// The SysLogAdministrationWS proxy and its types, for the SysLogItem of this namespace (SysLogItem.cs):
// only the operations that SysLogBrowser, RxLogBrowser, SysLogAdministration and the dispatcher call.
namespace PRIVITIA.Welfare.Common.SysLogAdminAgent {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SysLogAdministrationWSSoap", Namespace="http://telrano.com/welfare/common/syslogadministration/v2")]
    public partial class SysLogAdministrationWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private const string Ns = "http://telrano.com/welfare/common/syslogadministration/v2";
        
        private System.Threading.SendOrPostCallback BrowseLogItemsOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomBrowseLogItemsOperationCompleted;
        
        /// <remarks/>
        public SysLogAdministrationWS() {
            this.Url = global::PRIVITIA.Welfare.Common.Properties.Settings.Default.PRIVITIA_Welfare_Common_SysLogAdminAgent_SysLogAdministrationWS;
        }
        
        /// <remarks/>
        public event BrowseLogItemsCompletedEventHandler BrowseLogItemsCompleted;
        
        /// <remarks/>
        public event CustomBrowseLogItemsCompletedEventHandler CustomBrowseLogItemsCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Ns + "/Install", RequestNamespace=Ns, ResponseNamespace=Ns, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SysLogResult Install() {
            object[] results = this.Invoke("Install", new object[0]);
            return ((SysLogResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Ns + "/BrowseLogItems", RequestNamespace=Ns, ResponseNamespace=Ns, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SysLogItem[] BrowseLogItems(SysLogFilter filter) {
            object[] results = this.Invoke("BrowseLogItems", new object[] {
                        filter});
            return ((SysLogItem[])(results[0]));
        }
        
        /// <remarks/>
        public void BrowseLogItemsAsync(SysLogFilter filter) {
            if ((this.BrowseLogItemsOperationCompleted == null)) {
                this.BrowseLogItemsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnBrowseLogItemsOperationCompleted);
            }
            this.InvokeAsync("BrowseLogItems", new object[] {
                        filter}, this.BrowseLogItemsOperationCompleted, null);
        }
        
        private void OnBrowseLogItemsOperationCompleted(object arg) {
            if ((this.BrowseLogItemsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.BrowseLogItemsCompleted(this, new BrowseLogItemsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Ns + "/CustomBrowseLogItems", RequestNamespace=Ns, ResponseNamespace=Ns, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SysLogItem[] CustomBrowseLogItems(SysLogFilter filter) {
            object[] results = this.Invoke("CustomBrowseLogItems", new object[] {
                        filter});
            return ((SysLogItem[])(results[0]));
        }
        
        /// <remarks/>
        public void CustomBrowseLogItemsAsync(SysLogFilter filter) {
            if ((this.CustomBrowseLogItemsOperationCompleted == null)) {
                this.CustomBrowseLogItemsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCustomBrowseLogItemsOperationCompleted);
            }
            this.InvokeAsync("CustomBrowseLogItems", new object[] {
                        filter}, this.CustomBrowseLogItemsOperationCompleted, null);
        }
        
        private void OnCustomBrowseLogItemsOperationCompleted(object arg) {
            if ((this.CustomBrowseLogItemsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CustomBrowseLogItemsCompleted(this, new CustomBrowseLogItemsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Ns + "/BrowseLogLevels", RequestNamespace=Ns, ResponseNamespace=Ns, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] BrowseLogLevels() {
            object[] results = this.Invoke("BrowseLogLevels", new object[0]);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Ns + "/BrowseDomains", RequestNamespace=Ns, ResponseNamespace=Ns, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] BrowseDomains() {
            object[] results = this.Invoke("BrowseDomains", new object[0]);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Ns + "/BrowseSources", RequestNamespace=Ns, ResponseNamespace=Ns, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] BrowseSources() {
            object[] results = this.Invoke("BrowseSources", new object[0]);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Ns + "/BrowseHosts", RequestNamespace=Ns, ResponseNamespace=Ns, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] BrowseHosts() {
            object[] results = this.Invoke("BrowseHosts", new object[0]);
            return ((string[])(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://telrano.com/welfare/common/syslogadministration/v2")]
    public enum LogLevel {
        Emergency, Alert, Critical, Error, Warning, Notice, Information, Debug,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://telrano.com/welfare/common/syslogadministration/v2")]
    public enum Facility {
        Application, System, Security, Integration, Diagnostics, Billing,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://telrano.com/welfare/common/syslogadministration/v2")]
    public enum SysLogResultCode {
        Success, SuccessWithInfo, Failure,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://telrano.com/welfare/common/syslogadministration/v2")]
    public partial class SysLogItemContext {
        
        /// <remarks/>
        public string Key { get; set; }
        
        /// <remarks/>
        public string Value { get; set; }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://telrano.com/welfare/common/syslogadministration/v2")]
    public partial class SysLogResult {
        
        /// <remarks/>
        public SysLogResultCode Code { get; set; }
        
        /// <remarks/>
        public string Text { get; set; }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://telrano.com/welfare/common/syslogadministration/v2")]
    public partial class SysLogFilter {
        
        /// <remarks/>
        public System.DateTime EndDateTime { get; set; }
        
        /// <remarks/>
        public LogLevel LogLevel { get; set; }
        
        /// <remarks/>
        public string Source { get; set; }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    public delegate void BrowseLogItemsCompletedEventHandler(object sender, BrowseLogItemsCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class BrowseLogItemsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal BrowseLogItemsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public SysLogItem[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SysLogItem[])(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    public delegate void CustomBrowseLogItemsCompletedEventHandler(object sender, CustomBrowseLogItemsCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CustomBrowseLogItemsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal CustomBrowseLogItemsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public SysLogItem[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SysLogItem[])(this.results[0]));
            }
        }
    }
}

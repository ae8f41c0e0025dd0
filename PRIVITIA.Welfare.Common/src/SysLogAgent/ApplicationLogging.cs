namespace PRIVITIA.Welfare.Common.SysLogAgent {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://telrano.com/welfare/common/syslog/v1")]
    public partial class SysLogItem {
        
        private SysLogItemContext[] sysLogItemContextField;
        
        private int itemIDField;
        
        private string domainField;
        
        private string subDomainField;
        
        private System.DateTime logTimeField;
        
        private LogLevel logLevelField;
        
        private Facility facilityField;
        
        private string sourceField;
        
        private string messageField;
        
        private int messageCountField;
        
        private string contentField;
        
        private string contentTypeField;
        
        private string assemblyNameField;
        
        private string activeActorField;
        
        private string activeUserField;
        
        private string hostNameField;
        
        private string correlationIdField;
        
        /// <remarks/>
        public SysLogItemContext[] SysLogItemContext {
            get {
                return this.sysLogItemContextField;
            }
            set {
                this.sysLogItemContextField = value;
            }
        }
        
        /// <remarks/>
        public int ItemID {
            get {
                return this.itemIDField;
            }
            set {
                this.itemIDField = value;
            }
        }
        
        /// <remarks/>
        public string Domain {
            get {
                return this.domainField;
            }
            set {
                this.domainField = value;
            }
        }
        
        /// <remarks/>
        public string SubDomain {
            get {
                return this.subDomainField;
            }
            set {
                this.subDomainField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime LogTime {
            get {
                return this.logTimeField;
            }
            set {
                this.logTimeField = value;
            }
        }
        
        /// <remarks/>
        public LogLevel LogLevel {
            get {
                return this.logLevelField;
            }
            set {
                this.logLevelField = value;
            }
        }
        
        /// <remarks/>
        public Facility Facility {
            get {
                return this.facilityField;
            }
            set {
                this.facilityField = value;
            }
        }
        
        /// <remarks/>
        public string Source {
            get {
                return this.sourceField;
            }
            set {
                this.sourceField = value;
            }
        }
        
        /// <remarks/>
        public string Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
        
        /// <remarks/>
        public int MessageCount {
            get {
                return this.messageCountField;
            }
            set {
                this.messageCountField = value;
            }
        }
        
        /// <remarks/>
        public string Content {
            get {
                return this.contentField;
            }
            set {
                this.contentField = value;
            }
        }
        
        /// <remarks/>
        public string ContentType {
            get {
                return this.contentTypeField;
            }
            set {
                this.contentTypeField = value;
            }
        }
        
        /// <remarks/>
        public string AssemblyName {
            get {
                return this.assemblyNameField;
            }
            set {
                this.assemblyNameField = value;
            }
        }
        
        /// <remarks/>
        public string ActiveActor {
            get {
                return this.activeActorField;
            }
            set {
                this.activeActorField = value;
            }
        }
        
        /// <remarks/>
        public string ActiveUser {
            get {
                return this.activeUserField;
            }
            set {
                this.activeUserField = value;
            }
        }
        
        /// <remarks/>
        public string HostName {
            get {
                return this.hostNameField;
            }
            set {
                this.hostNameField = value;
            }
        }
        
        /// <remarks/>
        public string CorrelationId {
            get {
                return this.correlationIdField;
            }
            set {
                this.correlationIdField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://telrano.com/welfare/common/syslog/v1")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SysLogItemContext {
    
        private string keyField;
    
        private string valueField;
    
        /// <remarks/>
        public string Key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }
    
        /// <remarks/>
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://telrano.com/welfare/common/syslog/v1")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SysLogResult {
        
        private SysLogResultCode codeField;
        
        private string textField;
        
        /// <remarks/>
        public SysLogResultCode Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        /// <remarks/>
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SysLogWSSoap", Namespace="http://telrano.com/welfare/common/syslog/v1")]
    public partial class SysLogWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback WriteLogItemsOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;

        /// <remarks/>
        public SysLogWS() {
            this.Url = global::PRIVITIA.Welfare.Common.Properties.Settings.Default.PRIVITIA_Welfare_Common_SysLogAgent_SysLogWS;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }

        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        /// <remarks/>
        public event WriteLogItemsCompletedEventHandler WriteLogItemsCompleted;

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://telrano.com/welfare/common/syslog/v1/WriteLogItems", RequestNamespace="http://telrano.com/welfare/common/syslog/v1", ResponseNamespace="http://telrano.com/welfare/common/syslog/v1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SysLogResult WriteLogItems(SysLogItem[] logItems) {
            object[] results = this.Invoke("WriteLogItems", new object[] {
                        logItems});
            return ((SysLogResult)(results[0]));
        }

        /// <remarks/>
        public void WriteLogItemsAsync(SysLogItem[] logItems) {
            this.WriteLogItemsAsync(logItems, null);
        }

        /// <remarks/>
        public void WriteLogItemsAsync(SysLogItem[] logItems, object userState) {
            if ((this.WriteLogItemsOperationCompleted == null)) {
                this.WriteLogItemsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWriteLogItemsOperationCompleted);
            }
            this.InvokeAsync("WriteLogItems", new object[] {
                        logItems}, this.WriteLogItemsOperationCompleted, userState);
        }

        private void OnWriteLogItemsOperationCompleted(object arg) {
            if ((this.WriteLogItemsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.WriteLogItemsCompleted(this, new WriteLogItemsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }

        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}

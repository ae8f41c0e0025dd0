namespace PRIVITIA.Welfare.Common.SysLogAdminAgent {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://telrano.com/welfare/common/syslogadministration/v2")]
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
}

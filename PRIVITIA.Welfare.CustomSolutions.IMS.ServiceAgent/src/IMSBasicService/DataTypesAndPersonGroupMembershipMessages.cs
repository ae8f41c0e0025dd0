namespace PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
    public class syncRequestHeaderInfo1 : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string messageIdentifierField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string messageIdentifier {
            get {
                return this.messageIdentifierField;
            }
            set {
                this.messageIdentifierField = value;
                this.RaisePropertyChanged("messageIdentifier");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
    public class StatusInfoDType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private StatusInfoDTypeCodeMajor codeMajorField;
        
        private StatusInfoDTypeSeverity severityField;
        
        private string messageIdRefField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public StatusInfoDTypeCodeMajor codeMajor {
            get {
                return this.codeMajorField;
            }
            set {
                this.codeMajorField = value;
                this.RaisePropertyChanged("codeMajor");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public StatusInfoDTypeSeverity severity {
            get {
                return this.severityField;
            }
            set {
                this.severityField = value;
                this.RaisePropertyChanged("severity");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string messageIdRef {
            get {
                return this.messageIdRefField;
            }
            set {
                this.messageIdRefField = value;
                this.RaisePropertyChanged("messageIdRef");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
    public class StatusInfoSetDType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private StatusInfoDType[] statusInfoField;
        
        [System.Xml.Serialization.XmlElementAttribute("statusInfo", Order=0)]
        public StatusInfoDType[] statusInfo {
            get {
                return this.statusInfoField;
            }
            set {
                this.statusInfoField = value;
                this.RaisePropertyChanged("statusInfo");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class sourcedId : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string identifierField;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0", Order=0)]
        public string identifier {
            get {
                return this.identifierField;
            }
            set {
                this.identifierField = value;
                this.RaisePropertyChanged("identifier");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class groupSourcedId : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string identifierField;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0", Order=0)]
        public string identifier {
            get {
                return this.identifierField;
            }
            set {
                this.identifierField = value;
                this.RaisePropertyChanged("identifier");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManDataSchema_v1p0")]
    public class PersonDType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string formatNameField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string formatName {
            get {
                return this.formatNameField;
            }
            set {
                this.formatNameField = value;
                this.RaisePropertyChanged("formatName");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class PersonIdPairDType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private sourcedId sourcedIdField;
        
        private PersonDType personField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public sourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public PersonDType person {
            get {
                return this.personField;
            }
            set {
                this.personField = value;
                this.RaisePropertyChanged("person");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManDataSchema_v1p0")]
    public class DescriptionDType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string descShortField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string descShort {
            get {
                return this.descShortField;
            }
            set {
                this.descShortField = value;
                this.RaisePropertyChanged("descShort");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManDataSchema_v1p0")]
    public class GroupDType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private DescriptionDType descriptionField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public DescriptionDType description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
                this.RaisePropertyChanged("description");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class GroupIdPairDType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private sourcedId sourcedIdField;
        
        private GroupDType groupField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public sourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public GroupDType group {
            get {
                return this.groupField;
            }
            set {
                this.groupField = value;
                this.RaisePropertyChanged("group");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManDataSchema_v1p0")]
    public class RoleDType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private RoleDTypeRoleType roleTypeField;
        
        private string subRoleField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public RoleDTypeRoleType roleType {
            get {
                return this.roleTypeField;
            }
            set {
                this.roleTypeField = value;
                this.RaisePropertyChanged("roleType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string subRole {
            get {
                return this.subRoleField;
            }
            set {
                this.subRoleField = value;
                this.RaisePropertyChanged("subRole");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManDataSchema_v1p0")]
    public class MemberDType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private sourcedId memberSourcedIdField;
        
        private MemberDTypeIdType idTypeField;
        
        private RoleDType[] roleField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public sourcedId memberSourcedId {
            get {
                return this.memberSourcedIdField;
            }
            set {
                this.memberSourcedIdField = value;
                this.RaisePropertyChanged("memberSourcedId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public MemberDTypeIdType idType {
            get {
                return this.idTypeField;
            }
            set {
                this.idTypeField = value;
                this.RaisePropertyChanged("idType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("role", Order=2)]
        public RoleDType[] role {
            get {
                return this.roleField;
            }
            set {
                this.roleField = value;
                this.RaisePropertyChanged("role");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManDataSchema_v1p0")]
    public class MembershipDType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private groupSourcedId groupSourcedIdField;
        
        private MemberDType memberField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public groupSourcedId groupSourcedId {
            get {
                return this.groupSourcedIdField;
            }
            set {
                this.groupSourcedIdField = value;
                this.RaisePropertyChanged("groupSourcedId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public MemberDType member {
            get {
                return this.memberField;
            }
            set {
                this.memberField = value;
                this.RaisePropertyChanged("member");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class createByProxyPersonHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public createByProxyPersonRequest createByProxyPersonRequest;
        
        public createByProxyPersonHeaderRequest() {
        }
        
        public createByProxyPersonHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, createByProxyPersonRequest createByProxyPersonRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.createByProxyPersonRequest = createByProxyPersonRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class createByProxyPersonHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public createByProxyPersonResponse createByProxyPersonResponse;
        
        public createByProxyPersonHeaderResponse() {
        }
        
        public createByProxyPersonHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, createByProxyPersonResponse createByProxyPersonResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.createByProxyPersonResponse = createByProxyPersonResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class deletePersonRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private sourcedId sourcedIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public sourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class deletePersonResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class deletePersonHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public deletePersonRequest deletePersonRequest;
        
        public deletePersonHeaderRequest() {
        }
        
        public deletePersonHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, deletePersonRequest deletePersonRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.deletePersonRequest = deletePersonRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class deletePersonHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public deletePersonResponse deletePersonResponse;
        
        public deletePersonHeaderResponse() {
        }
        
        public deletePersonHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, deletePersonResponse deletePersonResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.deletePersonResponse = deletePersonResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class readPersonRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private readPersonRequestSourcedId sourcedIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public readPersonRequestSourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class readPersonResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private PersonDType personField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public PersonDType person {
            get {
                return this.personField;
            }
            set {
                this.personField = value;
                this.RaisePropertyChanged("person");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readPersonHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public readPersonRequest readPersonRequest;
        
        public readPersonHeaderRequest() {
        }
        
        public readPersonHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, readPersonRequest readPersonRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.readPersonRequest = readPersonRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readPersonHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public readPersonResponse readPersonResponse;
        
        public readPersonHeaderResponse() {
        }
        
        public readPersonHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, readPersonResponse readPersonResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.readPersonResponse = readPersonResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class readPersonRequestSourcedId : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string identifierField;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0", Order=0)]
        public string identifier {
            get {
                return this.identifierField;
            }
            set {
                this.identifierField = value;
                this.RaisePropertyChanged("identifier");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class updatePersonRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private updatePersonRequestSourcedId sourcedIdField;
        
        private PersonDType personField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public updatePersonRequestSourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public PersonDType person {
            get {
                return this.personField;
            }
            set {
                this.personField = value;
                this.RaisePropertyChanged("person");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class updatePersonResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class updatePersonHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public updatePersonRequest updatePersonRequest;
        
        public updatePersonHeaderRequest() {
        }
        
        public updatePersonHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, updatePersonRequest updatePersonRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.updatePersonRequest = updatePersonRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class updatePersonHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public updatePersonResponse updatePersonResponse;
        
        public updatePersonHeaderResponse() {
        }
        
        public updatePersonHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, updatePersonResponse updatePersonResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.updatePersonResponse = updatePersonResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class updatePersonRequestSourcedId : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string identifierField;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0", Order=0)]
        public string identifier {
            get {
                return this.identifierField;
            }
            set {
                this.identifierField = value;
                this.RaisePropertyChanged("identifier");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class replacePersonRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private sourcedId sourcedIdField;
        
        private PersonDType personField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public sourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public PersonDType person {
            get {
                return this.personField;
            }
            set {
                this.personField = value;
                this.RaisePropertyChanged("person");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class replacePersonResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class replacePersonHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public replacePersonRequest replacePersonRequest;
        
        public replacePersonHeaderRequest() {
        }
        
        public replacePersonHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, replacePersonRequest replacePersonRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.replacePersonRequest = replacePersonRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class replacePersonHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public replacePersonResponse replacePersonResponse;
        
        public replacePersonHeaderResponse() {
        }
        
        public replacePersonHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, replacePersonResponse replacePersonResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.replacePersonResponse = replacePersonResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class changePersonIdentifierRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private changePersonIdentifierRequestSourcedId sourcedIdField;
        
        private changePersonIdentifierRequestNewSourcedId newSourcedIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public changePersonIdentifierRequestSourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public changePersonIdentifierRequestNewSourcedId newSourcedId {
            get {
                return this.newSourcedIdField;
            }
            set {
                this.newSourcedIdField = value;
                this.RaisePropertyChanged("newSourcedId");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class readPersonsForGroupResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private PersonIdPairDType[] personIdPairSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("personIdPair", IsNullable=false)]
        public PersonIdPairDType[] personIdPairSet {
            get {
                return this.personIdPairSetField;
            }
            set {
                this.personIdPairSetField = value;
                this.RaisePropertyChanged("personIdPairSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readPersonsForGroupHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public readPersonsForGroupRequest readPersonsForGroupRequest;
        
        public readPersonsForGroupHeaderRequest() {
        }
        
        public readPersonsForGroupHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, readPersonsForGroupRequest readPersonsForGroupRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.readPersonsForGroupRequest = readPersonsForGroupRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readPersonsForGroupHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public readPersonsForGroupResponse readPersonsForGroupResponse;
        
        public readPersonsForGroupHeaderResponse() {
        }
        
        public readPersonsForGroupHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, readPersonsForGroupResponse readPersonsForGroupResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.readPersonsForGroupResponse = readPersonsForGroupResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class updatePersonsRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private PersonIdPairDType[] personIdPairSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("personIdPair", IsNullable=false)]
        public PersonIdPairDType[] personIdPairSet {
            get {
                return this.personIdPairSetField;
            }
            set {
                this.personIdPairSetField = value;
                this.RaisePropertyChanged("personIdPairSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class updatePersonsResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class updatePersonsHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public updatePersonsRequest updatePersonsRequest;
        
        public updatePersonsHeaderRequest() {
        }
        
        public updatePersonsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, updatePersonsRequest updatePersonsRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.updatePersonsRequest = updatePersonsRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class updatePersonsHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public updatePersonsResponse updatePersonsResponse;
        
        public updatePersonsHeaderResponse() {
        }
        
        public updatePersonsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, updatePersonsResponse updatePersonsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.updatePersonsResponse = updatePersonsResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class replacePersonsRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private PersonIdPairDType[] personIdPairSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("personIdPair", IsNullable=false)]
        public PersonIdPairDType[] personIdPairSet {
            get {
                return this.personIdPairSetField;
            }
            set {
                this.personIdPairSetField = value;
                this.RaisePropertyChanged("personIdPairSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class replacePersonsResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class replacePersonsHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public replacePersonsRequest replacePersonsRequest;
        
        public replacePersonsHeaderRequest() {
        }
        
        public replacePersonsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, replacePersonsRequest replacePersonsRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.replacePersonsRequest = replacePersonsRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class replacePersonsHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public replacePersonsResponse replacePersonsResponse;
        
        public replacePersonsHeaderResponse() {
        }
        
        public replacePersonsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, replacePersonsResponse replacePersonsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.replacePersonsResponse = replacePersonsResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class changePersonsIdentifierRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private IdentifierPairDType[] pairSourcedIdSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("identifierPair", Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0", IsNullable=false)]
        public IdentifierPairDType[] pairSourcedIdSet {
            get {
                return this.pairSourcedIdSetField;
            }
            set {
                this.pairSourcedIdSetField = value;
                this.RaisePropertyChanged("pairSourcedIdSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class changePersonsIdentifierResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class changePersonsIdentifierHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public changePersonsIdentifierRequest changePersonsIdentifierRequest;
        
        public changePersonsIdentifierHeaderRequest() {
        }
        
        public changePersonsIdentifierHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, changePersonsIdentifierRequest changePersonsIdentifierRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.changePersonsIdentifierRequest = changePersonsIdentifierRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class changePersonsIdentifierHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public changePersonsIdentifierResponse changePersonsIdentifierResponse;
        
        public changePersonsIdentifierHeaderResponse() {
        }
        
        public changePersonsIdentifierHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, changePersonsIdentifierResponse changePersonsIdentifierResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.changePersonsIdentifierResponse = changePersonsIdentifierResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class createByProxyGroupRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private GroupDType groupField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public GroupDType group {
            get {
                return this.groupField;
            }
            set {
                this.groupField = value;
                this.RaisePropertyChanged("group");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class createByProxyGroupResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private sourcedId sourcedIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public sourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class createByProxyGroupHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public createByProxyGroupRequest createByProxyGroupRequest;
        
        public createByProxyGroupHeaderRequest() {
        }
        
        public createByProxyGroupHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, createByProxyGroupRequest createByProxyGroupRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.createByProxyGroupRequest = createByProxyGroupRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class createByProxyGroupHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public createByProxyGroupResponse createByProxyGroupResponse;
        
        public createByProxyGroupHeaderResponse() {
        }
        
        public createByProxyGroupHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, createByProxyGroupResponse createByProxyGroupResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.createByProxyGroupResponse = createByProxyGroupResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class deleteGroupRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private sourcedId sourcedIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public sourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class deleteGroupResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class deleteGroupHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public deleteGroupRequest deleteGroupRequest;
        
        public deleteGroupHeaderRequest() {
        }
        
        public deleteGroupHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, deleteGroupRequest deleteGroupRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.deleteGroupRequest = deleteGroupRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class deleteGroupHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public deleteGroupResponse deleteGroupResponse;
        
        public deleteGroupHeaderResponse() {
        }
        
        public deleteGroupHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, deleteGroupResponse deleteGroupResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.deleteGroupResponse = deleteGroupResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class deleteGroupRelationshipRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private sourcedId sourcedIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public sourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class deleteGroupRelationshipResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class deleteGroupRelationshipHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public deleteGroupRelationshipRequest deleteGroupRelationshipRequest;
        
        public deleteGroupRelationshipHeaderRequest() {
        }
        
        public deleteGroupRelationshipHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, deleteGroupRelationshipRequest deleteGroupRelationshipRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.deleteGroupRelationshipRequest = deleteGroupRelationshipRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class deleteGroupRelationshipHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public deleteGroupRelationshipResponse deleteGroupRelationshipResponse;
        
        public deleteGroupRelationshipHeaderResponse() {
        }
        
        public deleteGroupRelationshipHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, deleteGroupRelationshipResponse deleteGroupRelationshipResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.deleteGroupRelationshipResponse = deleteGroupRelationshipResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class readGroupRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private sourcedId sourcedIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public sourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class readGroupResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private GroupDType groupField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public GroupDType group {
            get {
                return this.groupField;
            }
            set {
                this.groupField = value;
                this.RaisePropertyChanged("group");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readGroupHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public readGroupRequest readGroupRequest;
        
        public readGroupHeaderRequest() {
        }
        
        public readGroupHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, readGroupRequest readGroupRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.readGroupRequest = readGroupRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readGroupHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public readGroupResponse readGroupResponse;
        
        public readGroupHeaderResponse() {
        }
        
        public readGroupHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, readGroupResponse readGroupResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.readGroupResponse = readGroupResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class updateGroupRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private sourcedId sourcedIdField;
        
        private GroupDType groupField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public sourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public GroupDType group {
            get {
                return this.groupField;
            }
            set {
                this.groupField = value;
                this.RaisePropertyChanged("group");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class updateGroupResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class updateGroupHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public updateGroupRequest updateGroupRequest;
        
        public updateGroupHeaderRequest() {
        }
        
        public updateGroupHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, updateGroupRequest updateGroupRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.updateGroupRequest = updateGroupRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class updateGroupHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public updateGroupResponse updateGroupResponse;
        
        public updateGroupHeaderResponse() {
        }
        
        public updateGroupHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, updateGroupResponse updateGroupResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.updateGroupResponse = updateGroupResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class replaceGroupRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private sourcedId sourcedIdField;
        
        private GroupDType groupField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public sourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public GroupDType group {
            get {
                return this.groupField;
            }
            set {
                this.groupField = value;
                this.RaisePropertyChanged("group");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class replaceGroupResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class replaceGroupHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public replaceGroupRequest replaceGroupRequest;
        
        public replaceGroupHeaderRequest() {
        }
        
        public replaceGroupHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, replaceGroupRequest replaceGroupRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.replaceGroupRequest = replaceGroupRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class replaceGroupHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public replaceGroupResponse replaceGroupResponse;
        
        public replaceGroupHeaderResponse() {
        }
        
        public replaceGroupHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, replaceGroupResponse replaceGroupResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.replaceGroupResponse = replaceGroupResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class changeGroupIdentifierRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private sourcedId sourcedIdField;
        
        private newSourcedId newSourcedIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public sourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public newSourcedId newSourcedId {
            get {
                return this.newSourcedIdField;
            }
            set {
                this.newSourcedIdField = value;
                this.RaisePropertyChanged("newSourcedId");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class changeGroupIdentifierResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class changeGroupIdentifierHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public changeGroupIdentifierRequest changeGroupIdentifierRequest;
        
        public changeGroupIdentifierHeaderRequest() {
        }
        
        public changeGroupIdentifierHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, changeGroupIdentifierRequest changeGroupIdentifierRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.changeGroupIdentifierRequest = changeGroupIdentifierRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class changeGroupIdentifierHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public changeGroupIdentifierResponse changeGroupIdentifierResponse;
        
        public changeGroupIdentifierHeaderResponse() {
        }
        
        public changeGroupIdentifierHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, changeGroupIdentifierResponse changeGroupIdentifierResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.changeGroupIdentifierResponse = changeGroupIdentifierResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class createGroupsRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private GroupIdPairDType[] groupIdPairSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("groupIdPair", IsNullable=false)]
        public GroupIdPairDType[] groupIdPairSet {
            get {
                return this.groupIdPairSetField;
            }
            set {
                this.groupIdPairSetField = value;
                this.RaisePropertyChanged("groupIdPairSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class createGroupsResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class createGroupsHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public createGroupsRequest createGroupsRequest;
        
        public createGroupsHeaderRequest() {
        }
        
        public createGroupsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, createGroupsRequest createGroupsRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.createGroupsRequest = createGroupsRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class createGroupsHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public createGroupsResponse createGroupsResponse;
        
        public createGroupsHeaderResponse() {
        }
        
        public createGroupsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, createGroupsResponse createGroupsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.createGroupsResponse = createGroupsResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class createByProxyGroupsRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private GroupDType[] groupSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("group", IsNullable=false)]
        public GroupDType[] groupSet {
            get {
                return this.groupSetField;
            }
            set {
                this.groupSetField = value;
                this.RaisePropertyChanged("groupSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class createByProxyGroupsResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string[] sourcedIdSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("identifier", Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0", IsNullable=false)]
        public string[] sourcedIdSet {
            get {
                return this.sourcedIdSetField;
            }
            set {
                this.sourcedIdSetField = value;
                this.RaisePropertyChanged("sourcedIdSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class createByProxyGroupsHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public createByProxyGroupsRequest createByProxyGroupsRequest;
        
        public createByProxyGroupsHeaderRequest() {
        }
        
        public createByProxyGroupsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, createByProxyGroupsRequest createByProxyGroupsRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.createByProxyGroupsRequest = createByProxyGroupsRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class createByProxyGroupsHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public createByProxyGroupsResponse createByProxyGroupsResponse;
        
        public createByProxyGroupsHeaderResponse() {
        }
        
        public createByProxyGroupsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, createByProxyGroupsResponse createByProxyGroupsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.createByProxyGroupsResponse = createByProxyGroupsResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class deleteGroupsRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string[] sourcedIdSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("identifier", Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0", IsNullable=false)]
        public string[] sourcedIdSet {
            get {
                return this.sourcedIdSetField;
            }
            set {
                this.sourcedIdSetField = value;
                this.RaisePropertyChanged("sourcedIdSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class deleteGroupsResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class deleteGroupsHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public deleteGroupsRequest deleteGroupsRequest;
        
        public deleteGroupsHeaderRequest() {
        }
        
        public deleteGroupsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, deleteGroupsRequest deleteGroupsRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.deleteGroupsRequest = deleteGroupsRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class deleteGroupsHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public deleteGroupsResponse deleteGroupsResponse;
        
        public deleteGroupsHeaderResponse() {
        }
        
        public deleteGroupsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, deleteGroupsResponse deleteGroupsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.deleteGroupsResponse = deleteGroupsResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class deleteGroupsRelationshipRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string[] sourcedIdSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("identifier", Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0", IsNullable=false)]
        public string[] sourcedIdSet {
            get {
                return this.sourcedIdSetField;
            }
            set {
                this.sourcedIdSetField = value;
                this.RaisePropertyChanged("sourcedIdSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class deleteGroupsRelationshipResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class deleteGroupsRelationshipHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public deleteGroupsRelationshipRequest deleteGroupsRelationshipRequest;
        
        public deleteGroupsRelationshipHeaderRequest() {
        }
        
        public deleteGroupsRelationshipHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, deleteGroupsRelationshipRequest deleteGroupsRelationshipRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.deleteGroupsRelationshipRequest = deleteGroupsRelationshipRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class deleteGroupsRelationshipHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public deleteGroupsRelationshipResponse deleteGroupsRelationshipResponse;
        
        public deleteGroupsRelationshipHeaderResponse() {
        }
        
        public deleteGroupsRelationshipHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, deleteGroupsRelationshipResponse deleteGroupsRelationshipResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.deleteGroupsRelationshipResponse = deleteGroupsRelationshipResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class readGroupsRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string[] sourcedIdSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("identifier", Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0", IsNullable=false)]
        public string[] sourcedIdSet {
            get {
                return this.sourcedIdSetField;
            }
            set {
                this.sourcedIdSetField = value;
                this.RaisePropertyChanged("sourcedIdSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class readGroupsResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private GroupIdPairDType[] groupIdPairSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("groupIdPair", IsNullable=false)]
        public GroupIdPairDType[] groupIdPairSet {
            get {
                return this.groupIdPairSetField;
            }
            set {
                this.groupIdPairSetField = value;
                this.RaisePropertyChanged("groupIdPairSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readGroupsHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public readGroupsRequest readGroupsRequest;
        
        public readGroupsHeaderRequest() {
        }
        
        public readGroupsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, readGroupsRequest readGroupsRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.readGroupsRequest = readGroupsRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readGroupsHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public readGroupsResponse readGroupsResponse;
        
        public readGroupsHeaderResponse() {
        }
        
        public readGroupsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, readGroupsResponse readGroupsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.readGroupsResponse = readGroupsResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class readGroupsForPersonRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private personSourcedId personSourcedIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public personSourcedId personSourcedId {
            get {
                return this.personSourcedIdField;
            }
            set {
                this.personSourcedIdField = value;
                this.RaisePropertyChanged("personSourcedId");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class readGroupsForPersonResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private GroupDType[] groupSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("group", IsNullable=false)]
        public GroupDType[] groupSet {
            get {
                return this.groupSetField;
            }
            set {
                this.groupSetField = value;
                this.RaisePropertyChanged("groupSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readGroupsForPersonHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public readGroupsForPersonRequest readGroupsForPersonRequest;
        
        public readGroupsForPersonHeaderRequest() {
        }
        
        public readGroupsForPersonHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, readGroupsForPersonRequest readGroupsForPersonRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.readGroupsForPersonRequest = readGroupsForPersonRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readGroupsForPersonHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public readGroupsForPersonResponse readGroupsForPersonResponse;
        
        public readGroupsForPersonHeaderResponse() {
        }
        
        public readGroupsForPersonHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, readGroupsForPersonResponse readGroupsForPersonResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.readGroupsForPersonResponse = readGroupsForPersonResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class updateGroupsRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private GroupIdPairDType[] groupIdPairSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("groupIdPair", IsNullable=false)]
        public GroupIdPairDType[] groupIdPairSet {
            get {
                return this.groupIdPairSetField;
            }
            set {
                this.groupIdPairSetField = value;
                this.RaisePropertyChanged("groupIdPairSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class updateGroupsResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class updateGroupsHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public updateGroupsRequest updateGroupsRequest;
        
        public updateGroupsHeaderRequest() {
        }
        
        public updateGroupsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, updateGroupsRequest updateGroupsRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.updateGroupsRequest = updateGroupsRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class updateGroupsHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public updateGroupsResponse updateGroupsResponse;
        
        public updateGroupsHeaderResponse() {
        }
        
        public updateGroupsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, updateGroupsResponse updateGroupsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.updateGroupsResponse = updateGroupsResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class replaceGroupsRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private GroupIdPairDType[] groupIdPairSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("groupIdPair", IsNullable=false)]
        public GroupIdPairDType[] groupIdPairSet {
            get {
                return this.groupIdPairSetField;
            }
            set {
                this.groupIdPairSetField = value;
                this.RaisePropertyChanged("groupIdPairSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class replaceGroupsResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class replaceGroupsHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public replaceGroupsRequest replaceGroupsRequest;
        
        public replaceGroupsHeaderRequest() {
        }
        
        public replaceGroupsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, replaceGroupsRequest replaceGroupsRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.replaceGroupsRequest = replaceGroupsRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class replaceGroupsHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public replaceGroupsResponse replaceGroupsResponse;
        
        public replaceGroupsHeaderResponse() {
        }
        
        public replaceGroupsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, replaceGroupsResponse replaceGroupsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.replaceGroupsResponse = replaceGroupsResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class changeGroupsIdentifierRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private IdentifierPairDType[] pairSourcedIdSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("identifierPair", Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0", IsNullable=false)]
        public IdentifierPairDType[] pairSourcedIdSet {
            get {
                return this.pairSourcedIdSetField;
            }
            set {
                this.pairSourcedIdSetField = value;
                this.RaisePropertyChanged("pairSourcedIdSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0")]
    public class changeGroupsIdentifierResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class changeGroupsIdentifierHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public changeGroupsIdentifierRequest changeGroupsIdentifierRequest;
        
        public changeGroupsIdentifierHeaderRequest() {
        }
        
        public changeGroupsIdentifierHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, changeGroupsIdentifierRequest changeGroupsIdentifierRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.changeGroupsIdentifierRequest = changeGroupsIdentifierRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class changeGroupsIdentifierHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public changeGroupsIdentifierResponse changeGroupsIdentifierResponse;
        
        public changeGroupsIdentifierHeaderResponse() {
        }
        
        public changeGroupsIdentifierHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, changeGroupsIdentifierResponse changeGroupsIdentifierResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.changeGroupsIdentifierResponse = changeGroupsIdentifierResponse;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class createByProxyMembershipsHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public createByProxyMembershipsResponse createByProxyMembershipsResponse;
        
        public createByProxyMembershipsHeaderResponse() {
        }
        
        public createByProxyMembershipsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, createByProxyMembershipsResponse createByProxyMembershipsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.createByProxyMembershipsResponse = createByProxyMembershipsResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class deleteMembershipsRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string[] sourcedIdSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("identifier", Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0", IsNullable=false)]
        public string[] sourcedIdSet {
            get {
                return this.sourcedIdSetField;
            }
            set {
                this.sourcedIdSetField = value;
                this.RaisePropertyChanged("sourcedIdSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class deleteMembershipsResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class deleteMembershipsHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public deleteMembershipsRequest deleteMembershipsRequest;
        
        public deleteMembershipsHeaderRequest() {
        }
        
        public deleteMembershipsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, deleteMembershipsRequest deleteMembershipsRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.deleteMembershipsRequest = deleteMembershipsRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class deleteMembershipsHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public deleteMembershipsResponse deleteMembershipsResponse;
        
        public deleteMembershipsHeaderResponse() {
        }
        
        public deleteMembershipsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, deleteMembershipsResponse deleteMembershipsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.deleteMembershipsResponse = deleteMembershipsResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class readMembershipsRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string[] sourcedIdSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("identifier", Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0", IsNullable=false)]
        public string[] sourcedIdSet {
            get {
                return this.sourcedIdSetField;
            }
            set {
                this.sourcedIdSetField = value;
                this.RaisePropertyChanged("sourcedIdSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class readMembershipsResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private MembershipIdPairDType[] membershipIdPairSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("membershipIdPair", IsNullable=false)]
        public MembershipIdPairDType[] membershipIdPairSet {
            get {
                return this.membershipIdPairSetField;
            }
            set {
                this.membershipIdPairSetField = value;
                this.RaisePropertyChanged("membershipIdPairSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readMembershipsHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public readMembershipsRequest readMembershipsRequest;
        
        public readMembershipsHeaderRequest() {
        }
        
        public readMembershipsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, readMembershipsRequest readMembershipsRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.readMembershipsRequest = readMembershipsRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readMembershipsHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public readMembershipsResponse readMembershipsResponse;
        
        public readMembershipsHeaderResponse() {
        }
        
        public readMembershipsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, readMembershipsResponse readMembershipsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.readMembershipsResponse = readMembershipsResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class readMembershipsForPersonRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private readMembershipsForPersonRequestPersonSourcedId personSourcedIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public readMembershipsForPersonRequestPersonSourcedId personSourcedId {
            get {
                return this.personSourcedIdField;
            }
            set {
                this.personSourcedIdField = value;
                this.RaisePropertyChanged("personSourcedId");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class readMembershipsForPersonResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private MembershipDType[] membershipSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("membership", IsNullable=false)]
        public MembershipDType[] membershipSet {
            get {
                return this.membershipSetField;
            }
            set {
                this.membershipSetField = value;
                this.RaisePropertyChanged("membershipSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readMembershipsForPersonHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public readMembershipsForPersonRequest readMembershipsForPersonRequest;
        
        public readMembershipsForPersonHeaderRequest() {
        }
        
        public readMembershipsForPersonHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, readMembershipsForPersonRequest readMembershipsForPersonRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.readMembershipsForPersonRequest = readMembershipsForPersonRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readMembershipsForPersonHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public readMembershipsForPersonResponse readMembershipsForPersonResponse;
        
        public readMembershipsForPersonHeaderResponse() {
        }
        
        public readMembershipsForPersonHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, readMembershipsForPersonResponse readMembershipsForPersonResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.readMembershipsForPersonResponse = readMembershipsForPersonResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class readMembershipsForPersonRequestPersonSourcedId : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string identifierField;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0", Order=0)]
        public string identifier {
            get {
                return this.identifierField;
            }
            set {
                this.identifierField = value;
                this.RaisePropertyChanged("identifier");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class readMembershipsForGroupRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private groupSourcedId groupSourcedIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public groupSourcedId groupSourcedId {
            get {
                return this.groupSourcedIdField;
            }
            set {
                this.groupSourcedIdField = value;
                this.RaisePropertyChanged("groupSourcedId");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class readMembershipsForGroupResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private MembershipDType[] membershipSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("membership", IsNullable=false)]
        public MembershipDType[] membershipSet {
            get {
                return this.membershipSetField;
            }
            set {
                this.membershipSetField = value;
                this.RaisePropertyChanged("membershipSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readMembershipsForGroupHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public readMembershipsForGroupRequest readMembershipsForGroupRequest;
        
        public readMembershipsForGroupHeaderRequest() {
        }
        
        public readMembershipsForGroupHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, readMembershipsForGroupRequest readMembershipsForGroupRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.readMembershipsForGroupRequest = readMembershipsForGroupRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readMembershipsForGroupHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public readMembershipsForGroupResponse readMembershipsForGroupResponse;
        
        public readMembershipsForGroupHeaderResponse() {
        }
        
        public readMembershipsForGroupHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, readMembershipsForGroupResponse readMembershipsForGroupResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.readMembershipsForGroupResponse = readMembershipsForGroupResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class updateMembershipsRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private MembershipIdPairDType[] membershipIdPairSetField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("membershipIdPair", IsNullable=false)]
        public MembershipIdPairDType[] membershipIdPairSet {
            get {
                return this.membershipIdPairSetField;
            }
            set {
                this.membershipIdPairSetField = value;
                this.RaisePropertyChanged("membershipIdPairSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class updateMembershipsResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class updateMembershipsHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public updateMembershipsRequest updateMembershipsRequest;
        
        public updateMembershipsHeaderRequest() {
        }
        
        public updateMembershipsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, updateMembershipsRequest updateMembershipsRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.updateMembershipsRequest = updateMembershipsRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class updateMembershipsHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public updateMembershipsResponse updateMembershipsResponse;
        
        public updateMembershipsHeaderResponse() {
        }
        
        public updateMembershipsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, updateMembershipsResponse updateMembershipsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.updateMembershipsResponse = updateMembershipsResponse;
        }
    }
    
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(extReadAllObjectsHeaderResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(extVerifySystemRunningHeaderResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(extReadUpdatedMembershipsHeaderResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(extReadAllMembershipsHeaderResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(extReadBatchHeaderResponse))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bramezo.com/ims/extensions")]
    public class HeaderResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private syncResponseHeaderInfo1 syncResponseHeaderInfoField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo {
            get {
                return this.syncResponseHeaderInfoField;
            }
            set {
                this.syncResponseHeaderInfoField = value;
                this.RaisePropertyChanged("syncResponseHeaderInfo");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bramezo.com/ims/extensions")]
    public class extReadAllObjectsHeaderResponse : HeaderResponse {
        
        private MembershipDType[] membershipsField;
        
        private PersonIdPairDType[] personsField;
        
        private GroupIdPairDType[] groupsField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public MembershipDType[] Memberships {
            get {
                return this.membershipsField;
            }
            set {
                this.membershipsField = value;
                this.RaisePropertyChanged("Memberships");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        public PersonIdPairDType[] Persons {
            get {
                return this.personsField;
            }
            set {
                this.personsField = value;
                this.RaisePropertyChanged("Persons");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=2)]
        public GroupIdPairDType[] Groups {
            get {
                return this.groupsField;
            }
            set {
                this.groupsField = value;
                this.RaisePropertyChanged("Groups");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bramezo.com/ims/extensions")]
    public class extVerifySystemRunningHeaderResponse : HeaderResponse {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bramezo.com/ims/extensions")]
    public class extReadUpdatedMembershipsHeaderResponse : HeaderResponse {
        
        private MembershipDType[] startedMembershipsField;
        
        private MembershipDType[] changedMembershipsField;
        
        private MembershipDType[] endedMembershipsField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public MembershipDType[] StartedMemberships {
            get {
                return this.startedMembershipsField;
            }
            set {
                this.startedMembershipsField = value;
                this.RaisePropertyChanged("StartedMemberships");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        public MembershipDType[] ChangedMemberships {
            get {
                return this.changedMembershipsField;
            }
            set {
                this.changedMembershipsField = value;
                this.RaisePropertyChanged("ChangedMemberships");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=2)]
        public MembershipDType[] EndedMemberships {
            get {
                return this.endedMembershipsField;
            }
            set {
                this.endedMembershipsField = value;
                this.RaisePropertyChanged("EndedMemberships");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bramezo.com/ims/extensions")]
    public class extReadAllMembershipsHeaderResponse : HeaderResponse {
        
        private MembershipDType[] membershipsField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public MembershipDType[] Memberships {
            get {
                return this.membershipsField;
            }
            set {
                this.membershipsField = value;
                this.RaisePropertyChanged("Memberships");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bramezo.com/ims/extensions")]
    public class extReadBatchHeaderResponse : HeaderResponse {
        
        private Enterprise enterpriceField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public Enterprise Enterprice {
            get {
                return this.enterpriceField;
            }
            set {
                this.enterpriceField = value;
                this.RaisePropertyChanged("Enterprice");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bramezo.com/ims/extensions")]
    public class Enterprise : object, System.ComponentModel.INotifyPropertyChanged {
        
        private PersonIdPairDType[] personsField;
        
        private GroupIdPairDType[] groupsField;
        
        private MembershipDType[] membershipsField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public PersonIdPairDType[] Persons {
            get {
                return this.personsField;
            }
            set {
                this.personsField = value;
                this.RaisePropertyChanged("Persons");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        public GroupIdPairDType[] Groups {
            get {
                return this.groupsField;
            }
            set {
                this.groupsField = value;
                this.RaisePropertyChanged("Groups");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=2)]
        public MembershipDType[] Memberships {
            get {
                return this.membershipsField;
            }
            set {
                this.membershipsField = value;
                this.RaisePropertyChanged("Memberships");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

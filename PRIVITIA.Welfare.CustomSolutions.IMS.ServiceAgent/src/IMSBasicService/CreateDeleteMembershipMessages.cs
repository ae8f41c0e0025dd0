namespace PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService {
    using System.Xml.Serialization;
    
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class createMembershipRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private sourcedId sourcedIdField;
        
        private MembershipDType membershipField;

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
        public MembershipDType membership {
            get {
                return this.membershipField;
            }
            set {
                this.membershipField = value;
                this.RaisePropertyChanged("membership");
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
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class createMembershipResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class createMembershipHeaderRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public createMembershipRequest createMembershipRequest;
        
        public createMembershipHeaderRequest() {
        }
        
        public createMembershipHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, createMembershipRequest createMembershipRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.createMembershipRequest = createMembershipRequest;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class createMembershipHeaderResponse {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public createMembershipResponse createMembershipResponse;
        
        public createMembershipHeaderResponse() {
        }
        
        public createMembershipHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, createMembershipResponse createMembershipResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.createMembershipResponse = createMembershipResponse;
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class createByProxyMembershipRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private MembershipDType membershipField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public MembershipDType membership {
            get {
                return this.membershipField;
            }
            set {
                this.membershipField = value;
                this.RaisePropertyChanged("membership");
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
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class createByProxyMembershipResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class createByProxyMembershipHeaderRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public createByProxyMembershipRequest createByProxyMembershipRequest;
        
        public createByProxyMembershipHeaderRequest() {
        }
        
        public createByProxyMembershipHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, createByProxyMembershipRequest createByProxyMembershipRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.createByProxyMembershipRequest = createByProxyMembershipRequest;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class createByProxyMembershipHeaderResponse {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public createByProxyMembershipResponse createByProxyMembershipResponse;
        
        public createByProxyMembershipHeaderResponse() {
        }
        
        public createByProxyMembershipHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, createByProxyMembershipResponse createByProxyMembershipResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.createByProxyMembershipResponse = createByProxyMembershipResponse;
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class deleteMembershipRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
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
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class deleteMembershipResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class deleteMembershipHeaderRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public deleteMembershipRequest deleteMembershipRequest;
        
        public deleteMembershipHeaderRequest() {
        }
        
        public deleteMembershipHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, deleteMembershipRequest deleteMembershipRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.deleteMembershipRequest = deleteMembershipRequest;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class deleteMembershipHeaderResponse {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public deleteMembershipResponse deleteMembershipResponse;
        
        public deleteMembershipHeaderResponse() {
        }
        
        public deleteMembershipHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, deleteMembershipResponse deleteMembershipResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.deleteMembershipResponse = deleteMembershipResponse;
        }
    }
}

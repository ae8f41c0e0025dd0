namespace PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    using System.Xml;
    using System.Collections.Generic;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class changePersonIdentifierRequestSourcedId : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string identifierField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChanged, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class changePersonIdentifierRequestNewSourcedId : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string identifierField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChanged, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class changePersonIdentifierResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChanged, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class changePersonIdentifierHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public changePersonIdentifierRequest changePersonIdentifierRequest;
        
        public changePersonIdentifierHeaderRequest() {
        }
        
        public changePersonIdentifierHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, changePersonIdentifierRequest changePersonIdentifierRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.changePersonIdentifierRequest = changePersonIdentifierRequest;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class changePersonIdentifierHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public changePersonIdentifierResponse changePersonIdentifierResponse;
        
        public changePersonIdentifierHeaderResponse() {
        }
        
        public changePersonIdentifierHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, changePersonIdentifierResponse changePersonIdentifierResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.changePersonIdentifierResponse = changePersonIdentifierResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    [System.SerializableAttribute()]
    public class createPersonsRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private PersonIdPairDType[] personIdPairSetField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChanged, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class createPersonsResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChanged, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class createPersonsHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public createPersonsRequest createPersonsRequest;
        
        public createPersonsHeaderRequest() {
        }
        
        public createPersonsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, createPersonsRequest createPersonsRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.createPersonsRequest = createPersonsRequest;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class createPersonsHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public createPersonsResponse createPersonsResponse;
        
        public createPersonsHeaderResponse() {
        }
        
        public createPersonsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, createPersonsResponse createPersonsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.createPersonsResponse = createPersonsResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    [System.SerializableAttribute()]
    public class createByProxyPersonsRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private PersonDType[] personSetField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("person", IsNullable=false)]
        public PersonDType[] personSet {
            get {
                return this.personSetField;
            }
            set {
                this.personSetField = value;
                this.RaisePropertyChanged("personSet");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChanged, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class createByProxyPersonsResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string[] sourcedIdSetField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChanged, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class createByProxyPersonsHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public createByProxyPersonsRequest createByProxyPersonsRequest;
        
        public createByProxyPersonsHeaderRequest() {
        }
        
        public createByProxyPersonsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, createByProxyPersonsRequest createByProxyPersonsRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.createByProxyPersonsRequest = createByProxyPersonsRequest;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class createByProxyPersonsHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public createByProxyPersonsResponse createByProxyPersonsResponse;
        
        public createByProxyPersonsHeaderResponse() {
        }
        
        public createByProxyPersonsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, createByProxyPersonsResponse createByProxyPersonsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.createByProxyPersonsResponse = createByProxyPersonsResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.SerializableAttribute()]
    public class deletePersonsRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string[] sourcedIdSetField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChanged, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class deletePersonsResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChanged, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class deletePersonsHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public deletePersonsRequest deletePersonsRequest;
        
        public deletePersonsHeaderRequest() {
        }
        
        public deletePersonsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, deletePersonsRequest deletePersonsRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.deletePersonsRequest = deletePersonsRequest;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class deletePersonsHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public deletePersonsResponse deletePersonsResponse;
        
        public deletePersonsHeaderResponse() {
        }
        
        public deletePersonsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, deletePersonsResponse deletePersonsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.deletePersonsResponse = deletePersonsResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    [System.SerializableAttribute()]
    public class readPersonsRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string[] sourcedIdSetField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChanged, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class readPersonsResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private PersonIdPairDType[] personIdPairSetField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChanged, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readPersonsHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public readPersonsRequest readPersonsRequest;
        
        public readPersonsHeaderRequest() {
        }
        
        public readPersonsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, readPersonsRequest readPersonsRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.readPersonsRequest = readPersonsRequest;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class readPersonsHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public readPersonsResponse readPersonsResponse;
        
        public readPersonsHeaderResponse() {
        }
        
        public readPersonsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, readPersonsResponse readPersonsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.readPersonsResponse = readPersonsResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    [System.SerializableAttribute()]
    public class readPersonsForGroupRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private readPersonsForGroupRequestGroupSourcedId groupSourcedIdField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public readPersonsForGroupRequestGroupSourcedId groupSourcedId {
            get {
                return this.groupSourcedIdField;
            }
            set {
                this.groupSourcedIdField = value;
                this.RaisePropertyChanged("groupSourcedId");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChanged, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    [System.SerializableAttribute()]
    public class readPersonsForGroupRequestGroupSourcedId : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string identifierField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChanged, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler handler = this.propertyChanged;
            if ((handler != null)) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

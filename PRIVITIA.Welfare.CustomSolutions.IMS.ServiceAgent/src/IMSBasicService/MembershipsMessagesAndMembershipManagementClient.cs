namespace PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService {
    using System.Xml.Serialization;
    using System;
    using System.ComponentModel;
    using global::System.ServiceModel;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class replaceMembershipsRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private MembershipIdPairDType[] membershipIdPairSetField;
        
        /// <remarks/>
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
        
        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class replaceMembershipsResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class replaceMembershipsHeaderRequest {
        
        /// <remarks/>
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public replaceMembershipsRequest replaceMembershipsRequest;
        
        public replaceMembershipsHeaderRequest() {
        }
        
        public replaceMembershipsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, replaceMembershipsRequest replaceMembershipsRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.replaceMembershipsRequest = replaceMembershipsRequest;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class replaceMembershipsHeaderResponse {
        
        /// <remarks/>
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public replaceMembershipsResponse replaceMembershipsResponse;
        
        public replaceMembershipsHeaderResponse() {
        }
        
        public replaceMembershipsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, replaceMembershipsResponse replaceMembershipsResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.replaceMembershipsResponse = replaceMembershipsResponse;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class changeMembershipsIdentifierRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private IdentifierPairDType[] pairSourcedIdSetField;
        
        /// <remarks/>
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
        
        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    public class changeMembershipsIdentifierResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class changeMembershipsIdentifierHeaderRequest {
        
        /// <remarks/>
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public changeMembershipsIdentifierRequest changeMembershipsIdentifierRequest;
        
        public changeMembershipsIdentifierHeaderRequest() {
        }
        
        public changeMembershipsIdentifierHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, changeMembershipsIdentifierRequest changeMembershipsIdentifierRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.changeMembershipsIdentifierRequest = changeMembershipsIdentifierRequest;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class changeMembershipsIdentifierHeaderResponse {
        
        /// <remarks/>
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order=0)]
        public changeMembershipsIdentifierResponse changeMembershipsIdentifierResponse;
        
        public changeMembershipsIdentifierHeaderResponse() {
        }
        
        public changeMembershipsIdentifierHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, changeMembershipsIdentifierResponse changeMembershipsIdentifierResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.changeMembershipsIdentifierResponse = changeMembershipsIdentifierResponse;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class MembershipManagementServiceSyncClient : System.ServiceModel.ClientBase<MembershipManagementServiceSync>, MembershipManagementServiceSync {
        
        public MembershipManagementServiceSyncClient() {
        }
        
        public MembershipManagementServiceSyncClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public MembershipManagementServiceSyncClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MembershipManagementServiceSyncClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MembershipManagementServiceSyncClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createMembershipHeaderResponse MembershipManagementServiceSync.createMembership(createMembershipHeaderRequest request) {
            return base.Channel.createMembership(request);
        }
        
        public syncResponseHeaderInfo1 createMembership(syncRequestHeaderInfo1 syncRequestHeaderInfo, createMembershipRequest createMembershipRequest, out createMembershipResponse createMembershipResponse) {
            createMembershipHeaderRequest inValue = new createMembershipHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.createMembershipRequest = createMembershipRequest;
            createMembershipHeaderResponse retVal = ((MembershipManagementServiceSync)(this)).createMembership(inValue);
            createMembershipResponse = retVal.createMembershipResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createByProxyMembershipHeaderResponse MembershipManagementServiceSync.createByProxyMembership(createByProxyMembershipHeaderRequest request) {
            return base.Channel.createByProxyMembership(request);
        }
        
        public syncResponseHeaderInfo1 createByProxyMembership(syncRequestHeaderInfo1 syncRequestHeaderInfo, createByProxyMembershipRequest createByProxyMembershipRequest, out createByProxyMembershipResponse createByProxyMembershipResponse) {
            createByProxyMembershipHeaderRequest inValue = new createByProxyMembershipHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.createByProxyMembershipRequest = createByProxyMembershipRequest;
            createByProxyMembershipHeaderResponse retVal = ((MembershipManagementServiceSync)(this)).createByProxyMembership(inValue);
            createByProxyMembershipResponse = retVal.createByProxyMembershipResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteMembershipHeaderResponse MembershipManagementServiceSync.deleteMembership(deleteMembershipHeaderRequest request) {
            return base.Channel.deleteMembership(request);
        }
        
        public syncResponseHeaderInfo1 deleteMembership(syncRequestHeaderInfo1 syncRequestHeaderInfo, deleteMembershipRequest deleteMembershipRequest, out deleteMembershipResponse deleteMembershipResponse) {
            deleteMembershipHeaderRequest inValue = new deleteMembershipHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.deleteMembershipRequest = deleteMembershipRequest;
            deleteMembershipHeaderResponse retVal = ((MembershipManagementServiceSync)(this)).deleteMembership(inValue);
            deleteMembershipResponse = retVal.deleteMembershipResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        readMembershipHeaderResponse MembershipManagementServiceSync.readMembership(readMembershipHeaderRequest request) {
            return base.Channel.readMembership(request);
        }
        
        public syncResponseHeaderInfo1 readMembership(syncRequestHeaderInfo1 syncRequestHeaderInfo, readMembershipRequest readMembershipRequest, out readMembershipResponse readMembershipResponse) {
            readMembershipHeaderRequest inValue = new readMembershipHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.readMembershipRequest = readMembershipRequest;
            readMembershipHeaderResponse retVal = ((MembershipManagementServiceSync)(this)).readMembership(inValue);
            readMembershipResponse = retVal.readMembershipResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        updateMembershipHeaderResponse MembershipManagementServiceSync.updateMembership(updateMembershipHeaderRequest request) {
            return base.Channel.updateMembership(request);
        }
        
        public syncResponseHeaderInfo1 updateMembership(syncRequestHeaderInfo1 syncRequestHeaderInfo, updateMembershipRequest updateMembershipRequest, out updateMembershipResponse updateMembershipResponse) {
            updateMembershipHeaderRequest inValue = new updateMembershipHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.updateMembershipRequest = updateMembershipRequest;
            updateMembershipHeaderResponse retVal = ((MembershipManagementServiceSync)(this)).updateMembership(inValue);
            updateMembershipResponse = retVal.updateMembershipResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        replaceMembershipHeaderResponse MembershipManagementServiceSync.replaceMembership(replaceMembershipHeaderRequest request) {
            return base.Channel.replaceMembership(request);
        }
        
        public syncResponseHeaderInfo1 replaceMembership(syncRequestHeaderInfo1 syncRequestHeaderInfo, replaceMembershipRequest replaceMembershipRequest, out replaceMembershipResponse replaceMembershipResponse) {
            replaceMembershipHeaderRequest inValue = new replaceMembershipHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.replaceMembershipRequest = replaceMembershipRequest;
            replaceMembershipHeaderResponse retVal = ((MembershipManagementServiceSync)(this)).replaceMembership(inValue);
            replaceMembershipResponse = retVal.replaceMembershipResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        changeMembershipIdentifierHeaderResponse MembershipManagementServiceSync.changeMembershipIdentifier(changeMembershipIdentifierHeaderRequest request) {
            return base.Channel.changeMembershipIdentifier(request);
        }
        
        public syncResponseHeaderInfo1 changeMembershipIdentifier(syncRequestHeaderInfo1 syncRequestHeaderInfo, changeMembershipIdentifierRequest changeMembershipIdentifierRequest, out changeMembershipIdentifierResponse changeMembershipIdentifierResponse) {
            changeMembershipIdentifierHeaderRequest inValue = new changeMembershipIdentifierHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.changeMembershipIdentifierRequest = changeMembershipIdentifierRequest;
            changeMembershipIdentifierHeaderResponse retVal = ((MembershipManagementServiceSync)(this)).changeMembershipIdentifier(inValue);
            changeMembershipIdentifierResponse = retVal.changeMembershipIdentifierResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createMembershipsHeaderResponse MembershipManagementServiceSync.createMemberships(createMembershipsHeaderRequest request) {
            return base.Channel.createMemberships(request);
        }
        
        public syncResponseHeaderInfo1 createMemberships(syncRequestHeaderInfo1 syncRequestHeaderInfo, createMembershipsRequest createMembershipsRequest, out createMembershipsResponse createMembershipsResponse) {
            createMembershipsHeaderRequest inValue = new createMembershipsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.createMembershipsRequest = createMembershipsRequest;
            createMembershipsHeaderResponse retVal = ((MembershipManagementServiceSync)(this)).createMemberships(inValue);
            createMembershipsResponse = retVal.createMembershipsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createByProxyMembershipsHeaderResponse MembershipManagementServiceSync.createByProxyMemberships(createByProxyMembershipsHeaderRequest request) {
            return base.Channel.createByProxyMemberships(request);
        }
        
        public syncResponseHeaderInfo1 createByProxyMemberships(syncRequestHeaderInfo1 syncRequestHeaderInfo, createByProxyMembershipsRequest createByProxyMembershipsRequest, out createByProxyMembershipsResponse createByProxyMembershipsResponse) {
            createByProxyMembershipsHeaderRequest inValue = new createByProxyMembershipsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.createByProxyMembershipsRequest = createByProxyMembershipsRequest;
            createByProxyMembershipsHeaderResponse retVal = ((MembershipManagementServiceSync)(this)).createByProxyMemberships(inValue);
            createByProxyMembershipsResponse = retVal.createByProxyMembershipsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteMembershipsHeaderResponse MembershipManagementServiceSync.deleteMemberships(deleteMembershipsHeaderRequest request) {
            return base.Channel.deleteMemberships(request);
        }
        
        public syncResponseHeaderInfo1 deleteMemberships(syncRequestHeaderInfo1 syncRequestHeaderInfo, deleteMembershipsRequest deleteMembershipsRequest, out deleteMembershipsResponse deleteMembershipsResponse) {
            deleteMembershipsHeaderRequest inValue = new deleteMembershipsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.deleteMembershipsRequest = deleteMembershipsRequest;
            deleteMembershipsHeaderResponse retVal = ((MembershipManagementServiceSync)(this)).deleteMemberships(inValue);
            deleteMembershipsResponse = retVal.deleteMembershipsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        readMembershipsHeaderResponse MembershipManagementServiceSync.readMemberships(readMembershipsHeaderRequest request) {
            return base.Channel.readMemberships(request);
        }
        
        public syncResponseHeaderInfo1 readMemberships(syncRequestHeaderInfo1 syncRequestHeaderInfo, readMembershipsRequest readMembershipsRequest, out readMembershipsResponse readMembershipsResponse) {
            readMembershipsHeaderRequest inValue = new readMembershipsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.readMembershipsRequest = readMembershipsRequest;
            readMembershipsHeaderResponse retVal = ((MembershipManagementServiceSync)(this)).readMemberships(inValue);
            readMembershipsResponse = retVal.readMembershipsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        readMembershipsForPersonHeaderResponse MembershipManagementServiceSync.readMembershipsForPerson(readMembershipsForPersonHeaderRequest request) {
            return base.Channel.readMembershipsForPerson(request);
        }
        
        public syncResponseHeaderInfo1 readMembershipsForPerson(syncRequestHeaderInfo1 syncRequestHeaderInfo, readMembershipsForPersonRequest readMembershipsForPersonRequest, out readMembershipsForPersonResponse readMembershipsForPersonResponse) {
            readMembershipsForPersonHeaderRequest inValue = new readMembershipsForPersonHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.readMembershipsForPersonRequest = readMembershipsForPersonRequest;
            readMembershipsForPersonHeaderResponse retVal = ((MembershipManagementServiceSync)(this)).readMembershipsForPerson(inValue);
            readMembershipsForPersonResponse = retVal.readMembershipsForPersonResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        readMembershipsForGroupHeaderResponse MembershipManagementServiceSync.readMembershipsForGroup(readMembershipsForGroupHeaderRequest request) {
            return base.Channel.readMembershipsForGroup(request);
        }
        
        public syncResponseHeaderInfo1 readMembershipsForGroup(syncRequestHeaderInfo1 syncRequestHeaderInfo, readMembershipsForGroupRequest readMembershipsForGroupRequest, out readMembershipsForGroupResponse readMembershipsForGroupResponse) {
            readMembershipsForGroupHeaderRequest inValue = new readMembershipsForGroupHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.readMembershipsForGroupRequest = readMembershipsForGroupRequest;
            readMembershipsForGroupHeaderResponse retVal = ((MembershipManagementServiceSync)(this)).readMembershipsForGroup(inValue);
            readMembershipsForGroupResponse = retVal.readMembershipsForGroupResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        updateMembershipsHeaderResponse MembershipManagementServiceSync.updateMemberships(updateMembershipsHeaderRequest request) {
            return base.Channel.updateMemberships(request);
        }
        
        public syncResponseHeaderInfo1 updateMemberships(syncRequestHeaderInfo1 syncRequestHeaderInfo, updateMembershipsRequest updateMembershipsRequest, out updateMembershipsResponse updateMembershipsResponse) {
            updateMembershipsHeaderRequest inValue = new updateMembershipsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.updateMembershipsRequest = updateMembershipsRequest;
            updateMembershipsHeaderResponse retVal = ((MembershipManagementServiceSync)(this)).updateMemberships(inValue);
            updateMembershipsResponse = retVal.updateMembershipsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        replaceMembershipsHeaderResponse MembershipManagementServiceSync.replaceMemberships(replaceMembershipsHeaderRequest request) {
            return base.Channel.replaceMemberships(request);
        }
        
        public syncResponseHeaderInfo1 replaceMemberships(syncRequestHeaderInfo1 syncRequestHeaderInfo, replaceMembershipsRequest replaceMembershipsRequest, out replaceMembershipsResponse replaceMembershipsResponse) {
            replaceMembershipsHeaderRequest inValue = new replaceMembershipsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.replaceMembershipsRequest = replaceMembershipsRequest;
            replaceMembershipsHeaderResponse retVal = ((MembershipManagementServiceSync)(this)).replaceMemberships(inValue);
            replaceMembershipsResponse = retVal.replaceMembershipsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        changeMembershipsIdentifierHeaderResponse MembershipManagementServiceSync.changeMembershipsIdentifier(changeMembershipsIdentifierHeaderRequest request) {
            return base.Channel.changeMembershipsIdentifier(request);
        }
        
        public syncResponseHeaderInfo1 changeMembershipsIdentifier(syncRequestHeaderInfo1 syncRequestHeaderInfo, changeMembershipsIdentifierRequest changeMembershipsIdentifierRequest, out changeMembershipsIdentifierResponse changeMembershipsIdentifierResponse) {
            changeMembershipsIdentifierHeaderRequest inValue = new changeMembershipsIdentifierHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.changeMembershipsIdentifierRequest = changeMembershipsIdentifierRequest;
            changeMembershipsIdentifierHeaderResponse retVal = ((MembershipManagementServiceSync)(this)).changeMembershipsIdentifier(inValue);
            changeMembershipsIdentifierResponse = retVal.changeMembershipsIdentifierResponse;
            return retVal.syncResponseHeaderInfo;
        }
    }
}

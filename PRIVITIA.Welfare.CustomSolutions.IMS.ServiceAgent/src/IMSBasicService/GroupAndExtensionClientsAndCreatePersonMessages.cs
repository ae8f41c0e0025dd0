namespace PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class GroupManagementServiceSyncClient : System.ServiceModel.ClientBase<GroupManagementServiceSync>, GroupManagementServiceSync {
        
        public GroupManagementServiceSyncClient() {
        }
        
        public GroupManagementServiceSyncClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public GroupManagementServiceSyncClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public GroupManagementServiceSyncClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public GroupManagementServiceSyncClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createGroupHeaderResponse GroupManagementServiceSync.createGroup(createGroupHeaderRequest request) {
            return base.Channel.createGroup(request);
        }
        
        public syncResponseHeaderInfo1 createGroup(syncRequestHeaderInfo1 syncRequestHeaderInfo, createGroupRequest createGroupRequest, out createGroupResponse createGroupResponse) {

            createGroupHeaderRequest inValue = new createGroupHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.createGroupRequest = createGroupRequest;
            createGroupHeaderResponse retVal = ((GroupManagementServiceSync)(this)).createGroup(inValue);
            createGroupResponse = retVal.createGroupResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createByProxyGroupHeaderResponse GroupManagementServiceSync.createByProxyGroup(createByProxyGroupHeaderRequest request) {
            return base.Channel.createByProxyGroup(request);
        }
        
        public syncResponseHeaderInfo1 createByProxyGroup(syncRequestHeaderInfo1 syncRequestHeaderInfo, createByProxyGroupRequest createByProxyGroupRequest, out createByProxyGroupResponse createByProxyGroupResponse) {

            createByProxyGroupHeaderRequest inValue = new createByProxyGroupHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.createByProxyGroupRequest = createByProxyGroupRequest;
            createByProxyGroupHeaderResponse retVal = ((GroupManagementServiceSync)(this)).createByProxyGroup(inValue);
            createByProxyGroupResponse = retVal.createByProxyGroupResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteGroupHeaderResponse GroupManagementServiceSync.deleteGroup(deleteGroupHeaderRequest request) {
            return base.Channel.deleteGroup(request);
        }
        
        public syncResponseHeaderInfo1 deleteGroup(syncRequestHeaderInfo1 syncRequestHeaderInfo, deleteGroupRequest deleteGroupRequest, out deleteGroupResponse deleteGroupResponse) {

            deleteGroupHeaderRequest inValue = new deleteGroupHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.deleteGroupRequest = deleteGroupRequest;
            deleteGroupHeaderResponse retVal = ((GroupManagementServiceSync)(this)).deleteGroup(inValue);
            deleteGroupResponse = retVal.deleteGroupResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteGroupRelationshipHeaderResponse GroupManagementServiceSync.deleteGroupRelationship(deleteGroupRelationshipHeaderRequest request) {
            return base.Channel.deleteGroupRelationship(request);
        }
        
        public syncResponseHeaderInfo1 deleteGroupRelationship(syncRequestHeaderInfo1 syncRequestHeaderInfo, deleteGroupRelationshipRequest deleteGroupRelationshipRequest, out deleteGroupRelationshipResponse deleteGroupRelationshipResponse) {

            deleteGroupRelationshipHeaderRequest inValue = new deleteGroupRelationshipHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.deleteGroupRelationshipRequest = deleteGroupRelationshipRequest;
            deleteGroupRelationshipHeaderResponse retVal = ((GroupManagementServiceSync)(this)).deleteGroupRelationship(inValue);
            deleteGroupRelationshipResponse = retVal.deleteGroupRelationshipResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        readGroupHeaderResponse GroupManagementServiceSync.readGroup(readGroupHeaderRequest request) {
            return base.Channel.readGroup(request);
        }
        
        public syncResponseHeaderInfo1 readGroup(syncRequestHeaderInfo1 syncRequestHeaderInfo, readGroupRequest readGroupRequest, out readGroupResponse readGroupResponse) {

            readGroupHeaderRequest inValue = new readGroupHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.readGroupRequest = readGroupRequest;
            readGroupHeaderResponse retVal = ((GroupManagementServiceSync)(this)).readGroup(inValue);
            readGroupResponse = retVal.readGroupResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        updateGroupHeaderResponse GroupManagementServiceSync.updateGroup(updateGroupHeaderRequest request) {
            return base.Channel.updateGroup(request);
        }
        
        public syncResponseHeaderInfo1 updateGroup(syncRequestHeaderInfo1 syncRequestHeaderInfo, updateGroupRequest updateGroupRequest, out updateGroupResponse updateGroupResponse) {

            updateGroupHeaderRequest inValue = new updateGroupHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.updateGroupRequest = updateGroupRequest;
            updateGroupHeaderResponse retVal = ((GroupManagementServiceSync)(this)).updateGroup(inValue);
            updateGroupResponse = retVal.updateGroupResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        replaceGroupHeaderResponse GroupManagementServiceSync.replaceGroup(replaceGroupHeaderRequest request) {
            return base.Channel.replaceGroup(request);
        }
        
        public syncResponseHeaderInfo1 replaceGroup(syncRequestHeaderInfo1 syncRequestHeaderInfo, replaceGroupRequest replaceGroupRequest, out replaceGroupResponse replaceGroupResponse) {

            replaceGroupHeaderRequest inValue = new replaceGroupHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.replaceGroupRequest = replaceGroupRequest;
            replaceGroupHeaderResponse retVal = ((GroupManagementServiceSync)(this)).replaceGroup(inValue);
            replaceGroupResponse = retVal.replaceGroupResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        changeGroupIdentifierHeaderResponse GroupManagementServiceSync.changeGroupIdentifier(changeGroupIdentifierHeaderRequest request) {
            return base.Channel.changeGroupIdentifier(request);
        }
        
        public syncResponseHeaderInfo1 changeGroupIdentifier(syncRequestHeaderInfo1 syncRequestHeaderInfo, changeGroupIdentifierRequest changeGroupIdentifierRequest, out changeGroupIdentifierResponse changeGroupIdentifierResponse) {

            changeGroupIdentifierHeaderRequest inValue = new changeGroupIdentifierHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.changeGroupIdentifierRequest = changeGroupIdentifierRequest;
            changeGroupIdentifierHeaderResponse retVal = ((GroupManagementServiceSync)(this)).changeGroupIdentifier(inValue);
            changeGroupIdentifierResponse = retVal.changeGroupIdentifierResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createGroupsHeaderResponse GroupManagementServiceSync.createGroups(createGroupsHeaderRequest request) {
            return base.Channel.createGroups(request);
        }
        
        public syncResponseHeaderInfo1 createGroups(syncRequestHeaderInfo1 syncRequestHeaderInfo, createGroupsRequest createGroupsRequest, out createGroupsResponse createGroupsResponse) {

            createGroupsHeaderRequest inValue = new createGroupsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.createGroupsRequest = createGroupsRequest;
            createGroupsHeaderResponse retVal = ((GroupManagementServiceSync)(this)).createGroups(inValue);
            createGroupsResponse = retVal.createGroupsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createByProxyGroupsHeaderResponse GroupManagementServiceSync.createByProxyGroups(createByProxyGroupsHeaderRequest request) {
            return base.Channel.createByProxyGroups(request);
        }
        
        public syncResponseHeaderInfo1 createByProxyGroups(syncRequestHeaderInfo1 syncRequestHeaderInfo, createByProxyGroupsRequest createByProxyGroupsRequest, out createByProxyGroupsResponse createByProxyGroupsResponse) {

            createByProxyGroupsHeaderRequest inValue = new createByProxyGroupsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.createByProxyGroupsRequest = createByProxyGroupsRequest;
            createByProxyGroupsHeaderResponse retVal = ((GroupManagementServiceSync)(this)).createByProxyGroups(inValue);
            createByProxyGroupsResponse = retVal.createByProxyGroupsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteGroupsHeaderResponse GroupManagementServiceSync.deleteGroups(deleteGroupsHeaderRequest request) {
            return base.Channel.deleteGroups(request);
        }
        
        public syncResponseHeaderInfo1 deleteGroups(syncRequestHeaderInfo1 syncRequestHeaderInfo, deleteGroupsRequest deleteGroupsRequest, out deleteGroupsResponse deleteGroupsResponse) {

            deleteGroupsHeaderRequest inValue = new deleteGroupsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.deleteGroupsRequest = deleteGroupsRequest;
            deleteGroupsHeaderResponse retVal = ((GroupManagementServiceSync)(this)).deleteGroups(inValue);
            deleteGroupsResponse = retVal.deleteGroupsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteGroupsRelationshipHeaderResponse GroupManagementServiceSync.deleteGroupsRelationship(deleteGroupsRelationshipHeaderRequest request) {
            return base.Channel.deleteGroupsRelationship(request);
        }
        
        public syncResponseHeaderInfo1 deleteGroupsRelationship(syncRequestHeaderInfo1 syncRequestHeaderInfo, deleteGroupsRelationshipRequest deleteGroupsRelationshipRequest, out deleteGroupsRelationshipResponse deleteGroupsRelationshipResponse) {

            deleteGroupsRelationshipHeaderRequest inValue = new deleteGroupsRelationshipHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.deleteGroupsRelationshipRequest = deleteGroupsRelationshipRequest;
            deleteGroupsRelationshipHeaderResponse retVal = ((GroupManagementServiceSync)(this)).deleteGroupsRelationship(inValue);
            deleteGroupsRelationshipResponse = retVal.deleteGroupsRelationshipResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        readGroupsHeaderResponse GroupManagementServiceSync.readGroups(readGroupsHeaderRequest request) {
            return base.Channel.readGroups(request);
        }
        
        public syncResponseHeaderInfo1 readGroups(syncRequestHeaderInfo1 syncRequestHeaderInfo, readGroupsRequest readGroupsRequest, out readGroupsResponse readGroupsResponse) {

            readGroupsHeaderRequest inValue = new readGroupsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.readGroupsRequest = readGroupsRequest;
            readGroupsHeaderResponse retVal = ((GroupManagementServiceSync)(this)).readGroups(inValue);
            readGroupsResponse = retVal.readGroupsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        readGroupsForPersonHeaderResponse GroupManagementServiceSync.readGroupsForPerson(readGroupsForPersonHeaderRequest request) {
            return base.Channel.readGroupsForPerson(request);
        }
        
        public syncResponseHeaderInfo1 readGroupsForPerson(syncRequestHeaderInfo1 syncRequestHeaderInfo, readGroupsForPersonRequest readGroupsForPersonRequest, out readGroupsForPersonResponse readGroupsForPersonResponse) {

            readGroupsForPersonHeaderRequest inValue = new readGroupsForPersonHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.readGroupsForPersonRequest = readGroupsForPersonRequest;
            readGroupsForPersonHeaderResponse retVal = ((GroupManagementServiceSync)(this)).readGroupsForPerson(inValue);
            readGroupsForPersonResponse = retVal.readGroupsForPersonResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        updateGroupsHeaderResponse GroupManagementServiceSync.updateGroups(updateGroupsHeaderRequest request) {
            return base.Channel.updateGroups(request);
        }
        
        public syncResponseHeaderInfo1 updateGroups(syncRequestHeaderInfo1 syncRequestHeaderInfo, updateGroupsRequest updateGroupsRequest, out updateGroupsResponse updateGroupsResponse) {

            updateGroupsHeaderRequest inValue = new updateGroupsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.updateGroupsRequest = updateGroupsRequest;
            updateGroupsHeaderResponse retVal = ((GroupManagementServiceSync)(this)).updateGroups(inValue);
            updateGroupsResponse = retVal.updateGroupsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        replaceGroupsHeaderResponse GroupManagementServiceSync.replaceGroups(replaceGroupsHeaderRequest request) {
            return base.Channel.replaceGroups(request);
        }
        
        public syncResponseHeaderInfo1 replaceGroups(syncRequestHeaderInfo1 syncRequestHeaderInfo, replaceGroupsRequest replaceGroupsRequest, out replaceGroupsResponse replaceGroupsResponse) {

            replaceGroupsHeaderRequest inValue = new replaceGroupsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.replaceGroupsRequest = replaceGroupsRequest;
            replaceGroupsHeaderResponse retVal = ((GroupManagementServiceSync)(this)).replaceGroups(inValue);
            replaceGroupsResponse = retVal.replaceGroupsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        changeGroupsIdentifierHeaderResponse GroupManagementServiceSync.changeGroupsIdentifier(changeGroupsIdentifierHeaderRequest request) {
            return base.Channel.changeGroupsIdentifier(request);
        }
        
        public syncResponseHeaderInfo1 changeGroupsIdentifier(syncRequestHeaderInfo1 syncRequestHeaderInfo, changeGroupsIdentifierRequest changeGroupsIdentifierRequest, out changeGroupsIdentifierResponse changeGroupsIdentifierResponse) {

            changeGroupsIdentifierHeaderRequest inValue = new changeGroupsIdentifierHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.changeGroupsIdentifierRequest = changeGroupsIdentifierRequest;
            changeGroupsIdentifierHeaderResponse retVal = ((GroupManagementServiceSync)(this)).changeGroupsIdentifier(inValue);
            changeGroupsIdentifierResponse = retVal.changeGroupsIdentifierResponse;
            return retVal.syncResponseHeaderInfo;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ExtensionServiceSyncClient : System.ServiceModel.ClientBase<ExtensionServiceSync>, ExtensionServiceSync {
        
        public ExtensionServiceSyncClient() {
        }
        
        public ExtensionServiceSyncClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ExtensionServiceSyncClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ExtensionServiceSyncClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ExtensionServiceSyncClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public extReadBatchHeaderResponse extReadBatch(extReadBatchHeaderRequest request) {
            return base.Channel.extReadBatch(request);
        }
        
        public extVerifySystemRunningHeaderResponse extVerifySystemRunning(extVerifySystemRunningHeaderRequest request) {
            return base.Channel.extVerifySystemRunning(request);
        }
        
        public extReadAllMembershipsHeaderResponse extReadAllMemberships(extReadAllMembershipsHeaderRequest request) {
            return base.Channel.extReadAllMemberships(request);
        }
        
        public extReadUpdatedMembershipsHeaderResponse extReadUpdatedMemberships(extReadUpdatedMembershipsHeaderRequest request) {
            return base.Channel.extReadUpdatedMemberships(request);
        }
        
        public extReadAllObjectsHeaderResponse extReadAllObjects(extReadAllObjectsHeaderRequest request) {
            return base.Channel.extReadAllObjects(request);
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class createPersonRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private createPersonRequestSourcedId sourcedIdField;
        
        private PersonDType personField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public createPersonRequestSourcedId sourcedId {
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged -= value;
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChanged;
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
    public class createPersonRequestSourcedId : object, System.ComponentModel.INotifyPropertyChanged {
        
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
                this.propertyChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged -= value;
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChanged;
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
    public class createPersonResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged -= value;
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class createPersonHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public createPersonRequest createPersonRequest;
        
        public createPersonHeaderRequest() {
        }
        
        public createPersonHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, createPersonRequest createPersonRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.createPersonRequest = createPersonRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class createPersonHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0", Order=0)]
        public createPersonResponse createPersonResponse;
        
        public createPersonHeaderResponse() {
        }
        
        public createPersonHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, createPersonResponse createPersonResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.createPersonResponse = createPersonResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    public class createByProxyPersonRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private PersonDType personField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged -= value;
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChanged;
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
    public class createByProxyPersonResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private createByProxyPersonResponseSourcedId sourcedIdField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public createByProxyPersonResponseSourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged -= value;
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChanged;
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
    public class createByProxyPersonResponseSourcedId : object, System.ComponentModel.INotifyPropertyChanged {
        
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
                this.propertyChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChanged -= value;
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

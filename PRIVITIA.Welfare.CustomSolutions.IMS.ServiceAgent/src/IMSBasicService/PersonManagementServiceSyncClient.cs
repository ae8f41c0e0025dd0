namespace PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class PersonManagementServiceSyncClient : System.ServiceModel.ClientBase<PersonManagementServiceSync>, PersonManagementServiceSync {
        
        public PersonManagementServiceSyncClient() {
        }
        
        public PersonManagementServiceSyncClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public PersonManagementServiceSyncClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PersonManagementServiceSyncClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PersonManagementServiceSyncClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createPersonHeaderResponse PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService.PersonManagementServiceSync.createPerson(createPersonHeaderRequest request) {
            return base.Channel.createPerson(request);
        }
        
        public syncResponseHeaderInfo1 createPerson(syncRequestHeaderInfo1 syncRequestHeaderInfo, createPersonRequest createPersonRequest, out createPersonResponse createPersonResponse) {
            createPersonHeaderRequest inValue = new createPersonHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.createPersonRequest = createPersonRequest;
            createPersonHeaderResponse retVal = ((PersonManagementServiceSync)(this)).createPerson(inValue);
            createPersonResponse = retVal.createPersonResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createByProxyPersonHeaderResponse PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService.PersonManagementServiceSync.createByProxyPerson(createByProxyPersonHeaderRequest request) {
            return base.Channel.createByProxyPerson(request);
        }
        
        public syncResponseHeaderInfo1 createByProxyPerson(syncRequestHeaderInfo1 syncRequestHeaderInfo, createByProxyPersonRequest createByProxyPersonRequest, out createByProxyPersonResponse createByProxyPersonResponse) {
            createByProxyPersonHeaderRequest inValue = new createByProxyPersonHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.createByProxyPersonRequest = createByProxyPersonRequest;
            createByProxyPersonHeaderResponse retVal = ((PersonManagementServiceSync)(this)).createByProxyPerson(inValue);
            createByProxyPersonResponse = retVal.createByProxyPersonResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deletePersonHeaderResponse PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService.PersonManagementServiceSync.deletePerson(deletePersonHeaderRequest request) {
            return base.Channel.deletePerson(request);
        }
        
        public syncResponseHeaderInfo1 deletePerson(syncRequestHeaderInfo1 syncRequestHeaderInfo, deletePersonRequest deletePersonRequest, out deletePersonResponse deletePersonResponse) {
            deletePersonHeaderRequest inValue = new deletePersonHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.deletePersonRequest = deletePersonRequest;
            deletePersonHeaderResponse retVal = ((PersonManagementServiceSync)(this)).deletePerson(inValue);
            deletePersonResponse = retVal.deletePersonResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        readPersonHeaderResponse PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService.PersonManagementServiceSync.readPerson(readPersonHeaderRequest request) {
            return base.Channel.readPerson(request);
        }
        
        public syncResponseHeaderInfo1 readPerson(syncRequestHeaderInfo1 syncRequestHeaderInfo, readPersonRequest readPersonRequest, out readPersonResponse readPersonResponse) {
            readPersonHeaderRequest inValue = new readPersonHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.readPersonRequest = readPersonRequest;
            readPersonHeaderResponse retVal = ((PersonManagementServiceSync)(this)).readPerson(inValue);
            readPersonResponse = retVal.readPersonResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        updatePersonHeaderResponse PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService.PersonManagementServiceSync.updatePerson(updatePersonHeaderRequest request) {
            return base.Channel.updatePerson(request);
        }
        
        public syncResponseHeaderInfo1 updatePerson(syncRequestHeaderInfo1 syncRequestHeaderInfo, updatePersonRequest updatePersonRequest, out updatePersonResponse updatePersonResponse) {
            updatePersonHeaderRequest inValue = new updatePersonHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.updatePersonRequest = updatePersonRequest;
            updatePersonHeaderResponse retVal = ((PersonManagementServiceSync)(this)).updatePerson(inValue);
            updatePersonResponse = retVal.updatePersonResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        replacePersonHeaderResponse PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService.PersonManagementServiceSync.replacePerson(replacePersonHeaderRequest request) {
            return base.Channel.replacePerson(request);
        }
        
        public syncResponseHeaderInfo1 replacePerson(syncRequestHeaderInfo1 syncRequestHeaderInfo, replacePersonRequest replacePersonRequest, out replacePersonResponse replacePersonResponse) {
            replacePersonHeaderRequest inValue = new replacePersonHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.replacePersonRequest = replacePersonRequest;
            replacePersonHeaderResponse retVal = ((PersonManagementServiceSync)(this)).replacePerson(inValue);
            replacePersonResponse = retVal.replacePersonResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        changePersonIdentifierHeaderResponse PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService.PersonManagementServiceSync.changePersonIdentifier(changePersonIdentifierHeaderRequest request) {
            return base.Channel.changePersonIdentifier(request);
        }
        
        public syncResponseHeaderInfo1 changePersonIdentifier(syncRequestHeaderInfo1 syncRequestHeaderInfo, changePersonIdentifierRequest changePersonIdentifierRequest, out changePersonIdentifierResponse changePersonIdentifierResponse) {
            changePersonIdentifierHeaderRequest inValue = new changePersonIdentifierHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.changePersonIdentifierRequest = changePersonIdentifierRequest;
            changePersonIdentifierHeaderResponse retVal = ((PersonManagementServiceSync)(this)).changePersonIdentifier(inValue);
            changePersonIdentifierResponse = retVal.changePersonIdentifierResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createPersonsHeaderResponse PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService.PersonManagementServiceSync.createPersons(createPersonsHeaderRequest request) {
            return base.Channel.createPersons(request);
        }
        
        public syncResponseHeaderInfo1 createPersons(syncRequestHeaderInfo1 syncRequestHeaderInfo, createPersonsRequest createPersonsRequest, out createPersonsResponse createPersonsResponse) {
            createPersonsHeaderRequest inValue = new createPersonsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.createPersonsRequest = createPersonsRequest;
            createPersonsHeaderResponse retVal = ((PersonManagementServiceSync)(this)).createPersons(inValue);
            createPersonsResponse = retVal.createPersonsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createByProxyPersonsHeaderResponse PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService.PersonManagementServiceSync.createByProxyPersons(createByProxyPersonsHeaderRequest request) {
            return base.Channel.createByProxyPersons(request);
        }
        
        public syncResponseHeaderInfo1 createByProxyPersons(syncRequestHeaderInfo1 syncRequestHeaderInfo, createByProxyPersonsRequest createByProxyPersonsRequest, out createByProxyPersonsResponse createByProxyPersonsResponse) {
            createByProxyPersonsHeaderRequest inValue = new createByProxyPersonsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.createByProxyPersonsRequest = createByProxyPersonsRequest;
            createByProxyPersonsHeaderResponse retVal = ((PersonManagementServiceSync)(this)).createByProxyPersons(inValue);
            createByProxyPersonsResponse = retVal.createByProxyPersonsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deletePersonsHeaderResponse PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService.PersonManagementServiceSync.deletePersons(deletePersonsHeaderRequest request) {
            return base.Channel.deletePersons(request);
        }
        
        public syncResponseHeaderInfo1 deletePersons(syncRequestHeaderInfo1 syncRequestHeaderInfo, deletePersonsRequest deletePersonsRequest, out deletePersonsResponse deletePersonsResponse) {
            deletePersonsHeaderRequest inValue = new deletePersonsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.deletePersonsRequest = deletePersonsRequest;
            deletePersonsHeaderResponse retVal = ((PersonManagementServiceSync)(this)).deletePersons(inValue);
            deletePersonsResponse = retVal.deletePersonsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        readPersonsHeaderResponse PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService.PersonManagementServiceSync.readPersons(readPersonsHeaderRequest request) {
            return base.Channel.readPersons(request);
        }
        
        public syncResponseHeaderInfo1 readPersons(syncRequestHeaderInfo1 syncRequestHeaderInfo, readPersonsRequest readPersonsRequest, out readPersonsResponse readPersonsResponse) {
            readPersonsHeaderRequest inValue = new readPersonsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.readPersonsRequest = readPersonsRequest;
            readPersonsHeaderResponse retVal = ((PersonManagementServiceSync)(this)).readPersons(inValue);
            readPersonsResponse = retVal.readPersonsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        readPersonsForGroupHeaderResponse PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService.PersonManagementServiceSync.readPersonsForGroup(readPersonsForGroupHeaderRequest request) {
            return base.Channel.readPersonsForGroup(request);
        }
        
        public syncResponseHeaderInfo1 readPersonsForGroup(syncRequestHeaderInfo1 syncRequestHeaderInfo, readPersonsForGroupRequest readPersonsForGroupRequest, out readPersonsForGroupResponse readPersonsForGroupResponse) {
            readPersonsForGroupHeaderRequest inValue = new readPersonsForGroupHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.readPersonsForGroupRequest = readPersonsForGroupRequest;
            readPersonsForGroupHeaderResponse retVal = ((PersonManagementServiceSync)(this)).readPersonsForGroup(inValue);
            readPersonsForGroupResponse = retVal.readPersonsForGroupResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        updatePersonsHeaderResponse PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService.PersonManagementServiceSync.updatePersons(updatePersonsHeaderRequest request) {
            return base.Channel.updatePersons(request);
        }
        
        public syncResponseHeaderInfo1 updatePersons(syncRequestHeaderInfo1 syncRequestHeaderInfo, updatePersonsRequest updatePersonsRequest, out updatePersonsResponse updatePersonsResponse) {
            updatePersonsHeaderRequest inValue = new updatePersonsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.updatePersonsRequest = updatePersonsRequest;
            updatePersonsHeaderResponse retVal = ((PersonManagementServiceSync)(this)).updatePersons(inValue);
            updatePersonsResponse = retVal.updatePersonsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        replacePersonsHeaderResponse PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService.PersonManagementServiceSync.replacePersons(replacePersonsHeaderRequest request) {
            return base.Channel.replacePersons(request);
        }
        
        public syncResponseHeaderInfo1 replacePersons(syncRequestHeaderInfo1 syncRequestHeaderInfo, replacePersonsRequest replacePersonsRequest, out replacePersonsResponse replacePersonsResponse) {
            replacePersonsHeaderRequest inValue = new replacePersonsHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.replacePersonsRequest = replacePersonsRequest;
            replacePersonsHeaderResponse retVal = ((PersonManagementServiceSync)(this)).replacePersons(inValue);
            replacePersonsResponse = retVal.replacePersonsResponse;
            return retVal.syncResponseHeaderInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        changePersonsIdentifierHeaderResponse PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService.PersonManagementServiceSync.changePersonsIdentifier(changePersonsIdentifierHeaderRequest request) {
            return base.Channel.changePersonsIdentifier(request);
        }
        
        public syncResponseHeaderInfo1 changePersonsIdentifier(syncRequestHeaderInfo1 syncRequestHeaderInfo, changePersonsIdentifierRequest changePersonsIdentifierRequest, out changePersonsIdentifierResponse changePersonsIdentifierResponse) {
            changePersonsIdentifierHeaderRequest inValue = new changePersonsIdentifierHeaderRequest();
            inValue.syncRequestHeaderInfo = syncRequestHeaderInfo;
            inValue.changePersonsIdentifierRequest = changePersonsIdentifierRequest;
            changePersonsIdentifierHeaderResponse retVal = ((PersonManagementServiceSync)(this)).changePersonsIdentifier(inValue);
            changePersonsIdentifierResponse = retVal.changePersonsIdentifierResponse;
            return retVal.syncResponseHeaderInfo;
        }
    }
}

namespace PRIVITIA.Welfare.Common.Meta.ServiceAgents {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Xml.Serialization;
    // the service's data contracts; with no XmlType of their own they are written in the binding's namespace
    using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AdministrationWSSoap", Namespace="http://PRIVITIA.Welfare.Common.MetaService/V1")]
    public class AdministrationWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback InstallOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateDomainOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteDomainOperationCompleted;
        
        private System.Threading.SendOrPostCallback RenameDomainOperationCompleted;
        
        private System.Threading.SendOrPostCallback RenameDomainIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback LoadSchemaOperationCompleted;
        
        private System.Threading.SendOrPostCallback LoadMetaKeyChangeSetOperationCompleted;
        
        private System.Threading.SendOrPostCallback ResetConfigurationOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaveMetaKeyChangeSetOperationCompleted;
        
        private System.Threading.SendOrPostCallback RenameMetaKeyOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAdministrationRightsOperationCompleted;
        
        private System.Threading.SendOrPostCallback PrepareUnitTestOperationCompleted;
        
        private System.Threading.SendOrPostCallback WindUPUnitTestOperationCompleted;
        
        private System.Threading.SendOrPostCallback UnitTestAddNodeListAsValuesOperationCompleted;
        
        private System.Threading.SendOrPostCallback ValidateDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback RemoveUserConfigurationOperationCompleted;
        
        private System.Threading.SendOrPostCallback RenameUCApplicationKeyOperationCompleted;
        
        /// <remarks/>
        public AdministrationWS() {
            this.Url = "http://localhost:23610/PRIVITIA.Welfare.Common.MetaService/WS/V1/AdministrationWS.asmx";
        }
        
        /// <remarks/>
        public event InstallCompletedEventHandler InstallCompleted;
        
        /// <remarks/>
        public event UpdateCompletedEventHandler UpdateCompleted;
        
        /// <remarks/>
        public event CreateDomainCompletedEventHandler CreateDomainCompleted;
        
        /// <remarks/>
        public event DeleteDomainCompletedEventHandler DeleteDomainCompleted;
        
        /// <remarks/>
        public event RenameDomainCompletedEventHandler RenameDomainCompleted;
        
        /// <remarks/>
        public event RenameDomainIdCompletedEventHandler RenameDomainIdCompleted;
        
        /// <remarks/>
        public event LoadSchemaCompletedEventHandler LoadSchemaCompleted;
        
        /// <remarks/>
        public event LoadMetaKeyChangeSetCompletedEventHandler LoadMetaKeyChangeSetCompleted;
        
        /// <remarks/>
        public event ResetConfigurationCompletedEventHandler ResetConfigurationCompleted;
        
        /// <remarks/>
        public event SaveMetaKeyChangeSetCompletedEventHandler SaveMetaKeyChangeSetCompleted;
        
        /// <remarks/>
        public event RenameMetaKeyCompletedEventHandler RenameMetaKeyCompleted;
        
        /// <remarks/>
        public event GetAdministrationRightsCompletedEventHandler GetAdministrationRightsCompleted;
        
        /// <remarks/>
        public event PrepareUnitTestCompletedEventHandler PrepareUnitTestCompleted;
        
        /// <remarks/>
        public event WindUPUnitTestCompletedEventHandler WindUPUnitTestCompleted;
        
        /// <remarks/>
        public event UnitTestAddNodeListAsValuesCompletedEventHandler UnitTestAddNodeListAsValuesCompleted;
        
        /// <remarks/>
        public event ValidateDataCompletedEventHandler ValidateDataCompleted;
        
        /// <remarks/>
        public event RemoveUserConfigurationCompletedEventHandler RemoveUserConfigurationCompleted;
        
        /// <remarks/>
        public event RenameUCApplicationKeyCompletedEventHandler RenameUCApplicationKeyCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/Install", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StatusResponse Install() {
            object[] results = this.Invoke("Install", new object[0]);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginInstall(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Install", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public StatusResponse EndInstall(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public void InstallAsync() {
            this.InstallAsync(null);
        }
        
        /// <remarks/>
        public void InstallAsync(object userState) {
            if ((this.InstallOperationCompleted == null)) {
                this.InstallOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInstallOperationCompleted);
            }
            this.InvokeAsync("Install", new object[0], this.InstallOperationCompleted, userState);
        }
        
        private void OnInstallOperationCompleted(object arg) {
            if ((this.InstallCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.InstallCompleted(this, new InstallCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/Update", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StatusResponse Update() {
            object[] results = this.Invoke("Update", new object[0]);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUpdate(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Update", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public StatusResponse EndUpdate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateAsync() {
            this.UpdateAsync(null);
        }
        
        /// <remarks/>
        public void UpdateAsync(object userState) {
            if ((this.UpdateOperationCompleted == null)) {
                this.UpdateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateOperationCompleted);
            }
            this.InvokeAsync("Update", new object[0], this.UpdateOperationCompleted, userState);
        }
        
        private void OnUpdateOperationCompleted(object arg) {
            if ((this.UpdateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateCompleted(this, new UpdateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/CreateDomain", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StatusResponse CreateDomain(CreateDomainRequest request) {
            object[] results = this.Invoke("CreateDomain", new object[] {
                        request});
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginCreateDomain(CreateDomainRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateDomain", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public StatusResponse EndCreateDomain(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public void CreateDomainAsync(CreateDomainRequest request) {
            this.CreateDomainAsync(request, null);
        }
        
        /// <remarks/>
        public void CreateDomainAsync(CreateDomainRequest request, object userState) {
            if ((this.CreateDomainOperationCompleted == null)) {
                this.CreateDomainOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateDomainOperationCompleted);
            }
            this.InvokeAsync("CreateDomain", new object[] {
                        request}, this.CreateDomainOperationCompleted, userState);
        }
        
        private void OnCreateDomainOperationCompleted(object arg) {
            if ((this.CreateDomainCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateDomainCompleted(this, new CreateDomainCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/DeleteDomain", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StatusResponse DeleteDomain(DeleteDomainRequest request) {
            object[] results = this.Invoke("DeleteDomain", new object[] {
                        request});
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteDomain(DeleteDomainRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteDomain", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public StatusResponse EndDeleteDomain(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteDomainAsync(DeleteDomainRequest request) {
            this.DeleteDomainAsync(request, null);
        }
        
        /// <remarks/>
        public void DeleteDomainAsync(DeleteDomainRequest request, object userState) {
            if ((this.DeleteDomainOperationCompleted == null)) {
                this.DeleteDomainOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteDomainOperationCompleted);
            }
            this.InvokeAsync("DeleteDomain", new object[] {
                        request}, this.DeleteDomainOperationCompleted, userState);
        }
        
        private void OnDeleteDomainOperationCompleted(object arg) {
            if ((this.DeleteDomainCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteDomainCompleted(this, new DeleteDomainCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/RenameDomain", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StatusResponse RenameDomain(RenameDomainRequest request) {
            object[] results = this.Invoke("RenameDomain", new object[] {
                        request});
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRenameDomain(RenameDomainRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RenameDomain", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public StatusResponse EndRenameDomain(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public void RenameDomainAsync(RenameDomainRequest request) {
            this.RenameDomainAsync(request, null);
        }
        
        /// <remarks/>
        public void RenameDomainAsync(RenameDomainRequest request, object userState) {
            if ((this.RenameDomainOperationCompleted == null)) {
                this.RenameDomainOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRenameDomainOperationCompleted);
            }
            this.InvokeAsync("RenameDomain", new object[] {
                        request}, this.RenameDomainOperationCompleted, userState);
        }
        
        private void OnRenameDomainOperationCompleted(object arg) {
            if ((this.RenameDomainCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RenameDomainCompleted(this, new RenameDomainCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/RenameDomainId", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StatusResponse RenameDomainId(RenameDomainIdRequest request) {
            object[] results = this.Invoke("RenameDomainId", new object[] {
                        request});
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRenameDomainId(RenameDomainIdRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RenameDomainId", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public StatusResponse EndRenameDomainId(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public void RenameDomainIdAsync(RenameDomainIdRequest request) {
            this.RenameDomainIdAsync(request, null);
        }
        
        /// <remarks/>
        public void RenameDomainIdAsync(RenameDomainIdRequest request, object userState) {
            if ((this.RenameDomainIdOperationCompleted == null)) {
                this.RenameDomainIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRenameDomainIdOperationCompleted);
            }
            this.InvokeAsync("RenameDomainId", new object[] {
                        request}, this.RenameDomainIdOperationCompleted, userState);
        }
        
        private void OnRenameDomainIdOperationCompleted(object arg) {
            if ((this.RenameDomainIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RenameDomainIdCompleted(this, new RenameDomainIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/LoadSchema", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MetaKeyChangeSetResponse LoadSchema(LoadSchemaRequest request) {
            object[] results = this.Invoke("LoadSchema", new object[] {
                        request});
            return ((MetaKeyChangeSetResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLoadSchema(LoadSchemaRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("LoadSchema", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public MetaKeyChangeSetResponse EndLoadSchema(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((MetaKeyChangeSetResponse)(results[0]));
        }
        
        /// <remarks/>
        public void LoadSchemaAsync(LoadSchemaRequest request) {
            this.LoadSchemaAsync(request, null);
        }
        
        /// <remarks/>
        public void LoadSchemaAsync(LoadSchemaRequest request, object userState) {
            if ((this.LoadSchemaOperationCompleted == null)) {
                this.LoadSchemaOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLoadSchemaOperationCompleted);
            }
            this.InvokeAsync("LoadSchema", new object[] {
                        request}, this.LoadSchemaOperationCompleted, userState);
        }
        
        private void OnLoadSchemaOperationCompleted(object arg) {
            if ((this.LoadSchemaCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LoadSchemaCompleted(this, new LoadSchemaCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/LoadMetaKeyChangeSet", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MetaKeyChangeSetResponse LoadMetaKeyChangeSet(LoadMetaKeyChangeSetRequest request) {
            object[] results = this.Invoke("LoadMetaKeyChangeSet", new object[] {
                        request});
            return ((MetaKeyChangeSetResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLoadMetaKeyChangeSet(LoadMetaKeyChangeSetRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("LoadMetaKeyChangeSet", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public MetaKeyChangeSetResponse EndLoadMetaKeyChangeSet(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((MetaKeyChangeSetResponse)(results[0]));
        }
        
        /// <remarks/>
        public void LoadMetaKeyChangeSetAsync(LoadMetaKeyChangeSetRequest request) {
            this.LoadMetaKeyChangeSetAsync(request, null);
        }
        
        /// <remarks/>
        public void LoadMetaKeyChangeSetAsync(LoadMetaKeyChangeSetRequest request, object userState) {
            if ((this.LoadMetaKeyChangeSetOperationCompleted == null)) {
                this.LoadMetaKeyChangeSetOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLoadMetaKeyChangeSetOperationCompleted);
            }
            this.InvokeAsync("LoadMetaKeyChangeSet", new object[] {
                        request}, this.LoadMetaKeyChangeSetOperationCompleted, userState);
        }
        
        private void OnLoadMetaKeyChangeSetOperationCompleted(object arg) {
            if ((this.LoadMetaKeyChangeSetCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LoadMetaKeyChangeSetCompleted(this, new LoadMetaKeyChangeSetCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/ResetConfiguration", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResetConfigurationResponse ResetConfiguration(ResetConfigurationRequest request) {
            object[] results = this.Invoke("ResetConfiguration", new object[] {
                        request});
            return ((ResetConfigurationResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginResetConfiguration(ResetConfigurationRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ResetConfiguration", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResetConfigurationResponse EndResetConfiguration(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ResetConfigurationResponse)(results[0]));
        }
        
        /// <remarks/>
        public void ResetConfigurationAsync(ResetConfigurationRequest request) {
            this.ResetConfigurationAsync(request, null);
        }
        
        /// <remarks/>
        public void ResetConfigurationAsync(ResetConfigurationRequest request, object userState) {
            if ((this.ResetConfigurationOperationCompleted == null)) {
                this.ResetConfigurationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnResetConfigurationOperationCompleted);
            }
            this.InvokeAsync("ResetConfiguration", new object[] {
                        request}, this.ResetConfigurationOperationCompleted, userState);
        }
        
        private void OnResetConfigurationOperationCompleted(object arg) {
            if ((this.ResetConfigurationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ResetConfigurationCompleted(this, new ResetConfigurationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/SaveMetaKeyChangeSet", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SaveMetaKeyChangeSetResponse SaveMetaKeyChangeSet(SaveMetaKeyChangeSetRequest request) {
            object[] results = this.Invoke("SaveMetaKeyChangeSet", new object[] {
                        request});
            return ((SaveMetaKeyChangeSetResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSaveMetaKeyChangeSet(SaveMetaKeyChangeSetRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SaveMetaKeyChangeSet", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public SaveMetaKeyChangeSetResponse EndSaveMetaKeyChangeSet(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SaveMetaKeyChangeSetResponse)(results[0]));
        }
        
        /// <remarks/>
        public void SaveMetaKeyChangeSetAsync(SaveMetaKeyChangeSetRequest request) {
            this.SaveMetaKeyChangeSetAsync(request, null);
        }
        
        /// <remarks/>
        public void SaveMetaKeyChangeSetAsync(SaveMetaKeyChangeSetRequest request, object userState) {
            if ((this.SaveMetaKeyChangeSetOperationCompleted == null)) {
                this.SaveMetaKeyChangeSetOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveMetaKeyChangeSetOperationCompleted);
            }
            this.InvokeAsync("SaveMetaKeyChangeSet", new object[] {
                        request}, this.SaveMetaKeyChangeSetOperationCompleted, userState);
        }
        
        private void OnSaveMetaKeyChangeSetOperationCompleted(object arg) {
            if ((this.SaveMetaKeyChangeSetCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaveMetaKeyChangeSetCompleted(this, new SaveMetaKeyChangeSetCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/RenameMetaKey", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StatusResponse RenameMetaKey(RenameMetaKeyRequest request) {
            object[] results = this.Invoke("RenameMetaKey", new object[] {
                        request});
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRenameMetaKey(RenameMetaKeyRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RenameMetaKey", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public StatusResponse EndRenameMetaKey(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public void RenameMetaKeyAsync(RenameMetaKeyRequest request) {
            this.RenameMetaKeyAsync(request, null);
        }
        
        /// <remarks/>
        public void RenameMetaKeyAsync(RenameMetaKeyRequest request, object userState) {
            if ((this.RenameMetaKeyOperationCompleted == null)) {
                this.RenameMetaKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRenameMetaKeyOperationCompleted);
            }
            this.InvokeAsync("RenameMetaKey", new object[] {
                        request}, this.RenameMetaKeyOperationCompleted, userState);
        }
        
        private void OnRenameMetaKeyOperationCompleted(object arg) {
            if ((this.RenameMetaKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RenameMetaKeyCompleted(this, new RenameMetaKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/GetAdministrationRights", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AdministrationResponse GetAdministrationRights(AdministrationRequest request) {
            object[] results = this.Invoke("GetAdministrationRights", new object[] {
                        request});
            return ((AdministrationResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetAdministrationRights(AdministrationRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAdministrationRights", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public AdministrationResponse EndGetAdministrationRights(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((AdministrationResponse)(results[0]));
        }
        
        /// <remarks/>
        public void GetAdministrationRightsAsync(AdministrationRequest request) {
            this.GetAdministrationRightsAsync(request, null);
        }
        
        /// <remarks/>
        public void GetAdministrationRightsAsync(AdministrationRequest request, object userState) {
            if ((this.GetAdministrationRightsOperationCompleted == null)) {
                this.GetAdministrationRightsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAdministrationRightsOperationCompleted);
            }
            this.InvokeAsync("GetAdministrationRights", new object[] {
                        request}, this.GetAdministrationRightsOperationCompleted, userState);
        }
        
        private void OnGetAdministrationRightsOperationCompleted(object arg) {
            if ((this.GetAdministrationRightsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAdministrationRightsCompleted(this, new GetAdministrationRightsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/PrepareUnitTest", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StatusResponse PrepareUnitTest() {
            object[] results = this.Invoke("PrepareUnitTest", new object[0]);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginPrepareUnitTest(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("PrepareUnitTest", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public StatusResponse EndPrepareUnitTest(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public void PrepareUnitTestAsync() {
            this.PrepareUnitTestAsync(null);
        }
        
        /// <remarks/>
        public void PrepareUnitTestAsync(object userState) {
            if ((this.PrepareUnitTestOperationCompleted == null)) {
                this.PrepareUnitTestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPrepareUnitTestOperationCompleted);
            }
            this.InvokeAsync("PrepareUnitTest", new object[0], this.PrepareUnitTestOperationCompleted, userState);
        }
        
        private void OnPrepareUnitTestOperationCompleted(object arg) {
            if ((this.PrepareUnitTestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PrepareUnitTestCompleted(this, new PrepareUnitTestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/WindUPUnitTest", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StatusResponse WindUPUnitTest() {
            object[] results = this.Invoke("WindUPUnitTest", new object[0]);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginWindUPUnitTest(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("WindUPUnitTest", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public StatusResponse EndWindUPUnitTest(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public void WindUPUnitTestAsync() {
            this.WindUPUnitTestAsync(null);
        }
        
        /// <remarks/>
        public void WindUPUnitTestAsync(object userState) {
            if ((this.WindUPUnitTestOperationCompleted == null)) {
                this.WindUPUnitTestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWindUPUnitTestOperationCompleted);
            }
            this.InvokeAsync("WindUPUnitTest", new object[0], this.WindUPUnitTestOperationCompleted, userState);
        }
        
        private void OnWindUPUnitTestOperationCompleted(object arg) {
            if ((this.WindUPUnitTestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.WindUPUnitTestCompleted(this, new WindUPUnitTestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/UnitTestAddNodeListAsValues", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StatusResponse UnitTestAddNodeListAsValues() {
            object[] results = this.Invoke("UnitTestAddNodeListAsValues", new object[0]);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUnitTestAddNodeListAsValues(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UnitTestAddNodeListAsValues", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public StatusResponse EndUnitTestAddNodeListAsValues(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public void UnitTestAddNodeListAsValuesAsync() {
            this.UnitTestAddNodeListAsValuesAsync(null);
        }
        
        /// <remarks/>
        public void UnitTestAddNodeListAsValuesAsync(object userState) {
            if ((this.UnitTestAddNodeListAsValuesOperationCompleted == null)) {
                this.UnitTestAddNodeListAsValuesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUnitTestAddNodeListAsValuesOperationCompleted);
            }
            this.InvokeAsync("UnitTestAddNodeListAsValues", new object[0], this.UnitTestAddNodeListAsValuesOperationCompleted, userState);
        }
        
        private void OnUnitTestAddNodeListAsValuesOperationCompleted(object arg) {
            if ((this.UnitTestAddNodeListAsValuesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UnitTestAddNodeListAsValuesCompleted(this, new UnitTestAddNodeListAsValuesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/ValidateData", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ValidateMetaDatabaseResponse ValidateData() {
            object[] results = this.Invoke("ValidateData", new object[0]);
            return ((ValidateMetaDatabaseResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginValidateData(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ValidateData", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public ValidateMetaDatabaseResponse EndValidateData(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ValidateMetaDatabaseResponse)(results[0]));
        }
        
        /// <remarks/>
        public void ValidateDataAsync() {
            this.ValidateDataAsync(null);
        }
        
        /// <remarks/>
        public void ValidateDataAsync(object userState) {
            if ((this.ValidateDataOperationCompleted == null)) {
                this.ValidateDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateDataOperationCompleted);
            }
            this.InvokeAsync("ValidateData", new object[0], this.ValidateDataOperationCompleted, userState);
        }
        
        private void OnValidateDataOperationCompleted(object arg) {
            if ((this.ValidateDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ValidateDataCompleted(this, new ValidateDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/RemoveUserConfiguration", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StatusResponse RemoveUserConfiguration(UserConfigurationRequest request) {
            object[] results = this.Invoke("RemoveUserConfiguration", new object[] {
                        request});
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRemoveUserConfiguration(UserConfigurationRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RemoveUserConfiguration", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public StatusResponse EndRemoveUserConfiguration(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public void RemoveUserConfigurationAsync(UserConfigurationRequest request) {
            this.RemoveUserConfigurationAsync(request, null);
        }
        
        /// <remarks/>
        public void RemoveUserConfigurationAsync(UserConfigurationRequest request, object userState) {
            if ((this.RemoveUserConfigurationOperationCompleted == null)) {
                this.RemoveUserConfigurationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRemoveUserConfigurationOperationCompleted);
            }
            this.InvokeAsync("RemoveUserConfiguration", new object[] {
                        request}, this.RemoveUserConfigurationOperationCompleted, userState);
        }
        
        private void OnRemoveUserConfigurationOperationCompleted(object arg) {
            if ((this.RemoveUserConfigurationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RemoveUserConfigurationCompleted(this, new RemoveUserConfigurationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/RenameUCApplicationKey", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StatusResponse RenameUCApplicationKey(UserConfigurationRequest request) {
            object[] results = this.Invoke("RenameUCApplicationKey", new object[] {
                        request});
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRenameUCApplicationKey(UserConfigurationRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RenameUCApplicationKey", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public StatusResponse EndRenameUCApplicationKey(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public void RenameUCApplicationKeyAsync(UserConfigurationRequest request) {
            this.RenameUCApplicationKeyAsync(request, null);
        }
        
        /// <remarks/>
        public void RenameUCApplicationKeyAsync(UserConfigurationRequest request, object userState) {
            if ((this.RenameUCApplicationKeyOperationCompleted == null)) {
                this.RenameUCApplicationKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRenameUCApplicationKeyOperationCompleted);
            }
            this.InvokeAsync("RenameUCApplicationKey", new object[] {
                        request}, this.RenameUCApplicationKeyOperationCompleted, userState);
        }
        
        private void OnRenameUCApplicationKeyOperationCompleted(object arg) {
            if ((this.RenameUCApplicationKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RenameUCApplicationKeyCompleted(this, new RenameUCApplicationKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}

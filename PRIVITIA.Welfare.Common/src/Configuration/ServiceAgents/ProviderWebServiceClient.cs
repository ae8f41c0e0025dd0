using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Services;
using System.Web.Configuration;
using System.Xml;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common.Configuration;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;

namespace PRIVITIA.Welfare.Common.Configuration.ServiceAgents {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ProviderWSSoap", Namespace="http://PRIVITIA.Welfare.Common.MetaService/V1")]
    public class ProviderWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetConfigurationValuesForKeyOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetConfigurationOperationCompleted;
        
        private System.Threading.SendOrPostCallback ExportChangeSetOperationCompleted;
        
        private System.Threading.SendOrPostCallback LoadChangeSetOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListValuesOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaveChangeSetOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListDomainsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDomainOperationCompleted;
        
        private System.Threading.SendOrPostCallback ValidateDataOperationCompleted;

        private System.Threading.SendOrPostCallback ReadUserConfigurationOperationCompleted;

        private System.Threading.SendOrPostCallback WriteUserConfigurationOperationCompleted;

        /// <remarks/>
        public ProviderWS() {
            this.Url = "http://localhost:23610/PRIVITIA.Welfare.Common.MetaService/WS/V1/ProviderWS.asmx";
        }
        
        /// <remarks/>
        public event GetConfigurationValuesForKeyCompletedEventHandler GetConfigurationValuesForKeyCompleted;
        
        /// <remarks/>
        public event GetConfigurationCompletedEventHandler GetConfigurationCompleted;
        
        /// <remarks/>
        public event ExportChangeSetCompletedEventHandler ExportChangeSetCompleted;
        
        /// <remarks/>
        public event LoadChangeSetCompletedEventHandler LoadChangeSetCompleted;
        
        /// <remarks/>
        public event ListValuesCompletedEventHandler ListValuesCompleted;
        
        /// <remarks/>
        public event SaveChangeSetCompletedEventHandler SaveChangeSetCompleted;
        
        /// <remarks/>
        public event ListDomainsCompletedEventHandler ListDomainsCompleted;
        
        /// <remarks/>
        public event GetDomainCompletedEventHandler GetDomainCompleted;
        
        /// <remarks/>
        public event ValidateDataCompletedEventHandler ValidateDataCompleted;

        /// <remarks/>
        public event ReadUserConfigurationCompletedEventHandler ReadUserConfigurationCompleted;

        /// <remarks/>
        public event WriteUserConfigurationCompletedEventHandler WriteUserConfigurationCompleted;

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/GetConfigurationValuesForKey", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetConfigurationResponse GetConfigurationValuesForKey(GetConfigurationRequest request) {
            object[] results = this.Invoke("GetConfigurationValuesForKey", new object[] {
                        request});
            return ((GetConfigurationResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetConfigurationValuesForKey(GetConfigurationRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetConfigurationValuesForKey", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public GetConfigurationResponse EndGetConfigurationValuesForKey(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetConfigurationResponse)(results[0]));
        }
        
        /// <remarks/>
        public void GetConfigurationValuesForKeyAsync(GetConfigurationRequest request) {
            this.GetConfigurationValuesForKeyAsync(request, null);
        }
        
        /// <remarks/>
        public void GetConfigurationValuesForKeyAsync(GetConfigurationRequest request, object userState) {
            if ((this.GetConfigurationValuesForKeyOperationCompleted == null)) {
                this.GetConfigurationValuesForKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetConfigurationValuesForKeyOperationCompleted);
            }
            this.InvokeAsync("GetConfigurationValuesForKey", new object[] {
                        request}, this.GetConfigurationValuesForKeyOperationCompleted, userState);
        }
        
        private void OnGetConfigurationValuesForKeyOperationCompleted(object arg) {
            if ((this.GetConfigurationValuesForKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetConfigurationValuesForKeyCompleted(this, new GetConfigurationValuesForKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/GetConfiguration", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetConfigurationResponse GetConfiguration(GetConfigurationRequest request) {
            object[] results = this.Invoke("GetConfiguration", new object[] {
                        request});
            return ((GetConfigurationResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetConfiguration(GetConfigurationRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetConfiguration", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public GetConfigurationResponse EndGetConfiguration(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetConfigurationResponse)(results[0]));
        }
        
        /// <remarks/>
        public void GetConfigurationAsync(GetConfigurationRequest request) {
            this.GetConfigurationAsync(request, null);
        }
        
        /// <remarks/>
        public void GetConfigurationAsync(GetConfigurationRequest request, object userState) {
            if ((this.GetConfigurationOperationCompleted == null)) {
                this.GetConfigurationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetConfigurationOperationCompleted);
            }
            this.InvokeAsync("GetConfiguration", new object[] {
                        request}, this.GetConfigurationOperationCompleted, userState);
        }
        
        private void OnGetConfigurationOperationCompleted(object arg) {
            if ((this.GetConfigurationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetConfigurationCompleted(this, new GetConfigurationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/ExportChangeSet", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LoadChangeSetResponse ExportChangeSet(LoadChangeSetRequest request) {
            object[] results = this.Invoke("ExportChangeSet", new object[] {
                        request});
            return ((LoadChangeSetResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginExportChangeSet(LoadChangeSetRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ExportChangeSet", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public LoadChangeSetResponse EndExportChangeSet(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((LoadChangeSetResponse)(results[0]));
        }
        
        /// <remarks/>
        public void ExportChangeSetAsync(LoadChangeSetRequest request) {
            this.ExportChangeSetAsync(request, null);
        }
        
        /// <remarks/>
        public void ExportChangeSetAsync(LoadChangeSetRequest request, object userState) {
            if ((this.ExportChangeSetOperationCompleted == null)) {
                this.ExportChangeSetOperationCompleted = new System.Threading.SendOrPostCallback(this.OnExportChangeSetOperationCompleted);
            }
            this.InvokeAsync("ExportChangeSet", new object[] {
                        request}, this.ExportChangeSetOperationCompleted, userState);
        }
        
        private void OnExportChangeSetOperationCompleted(object arg) {
            if ((this.ExportChangeSetCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ExportChangeSetCompleted(this, new ExportChangeSetCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/LoadChangeSet", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LoadChangeSetResponse LoadChangeSet(LoadChangeSetRequest request) {
            object[] results = this.Invoke("LoadChangeSet", new object[] {
                        request});
            return ((LoadChangeSetResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLoadChangeSet(LoadChangeSetRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("LoadChangeSet", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public LoadChangeSetResponse EndLoadChangeSet(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((LoadChangeSetResponse)(results[0]));
        }
        
        /// <remarks/>
        public void LoadChangeSetAsync(LoadChangeSetRequest request) {
            this.LoadChangeSetAsync(request, null);
        }
        
        /// <remarks/>
        public void LoadChangeSetAsync(LoadChangeSetRequest request, object userState) {
            if ((this.LoadChangeSetOperationCompleted == null)) {
                this.LoadChangeSetOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLoadChangeSetOperationCompleted);
            }
            this.InvokeAsync("LoadChangeSet", new object[] {
                        request}, this.LoadChangeSetOperationCompleted, userState);
        }
        
        private void OnLoadChangeSetOperationCompleted(object arg) {
            if ((this.LoadChangeSetCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LoadChangeSetCompleted(this, new LoadChangeSetCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/ListValues", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ListValuesResponse ListValues(ListValuesRequest request) {
            object[] results = this.Invoke("ListValues", new object[] {
                        request});
            return ((ListValuesResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListValues(ListValuesRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ListValues", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public ListValuesResponse EndListValues(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ListValuesResponse)(results[0]));
        }
        
        /// <remarks/>
        public void ListValuesAsync(ListValuesRequest request) {
            this.ListValuesAsync(request, null);
        }
        
        /// <remarks/>
        public void ListValuesAsync(ListValuesRequest request, object userState) {
            if ((this.ListValuesOperationCompleted == null)) {
                this.ListValuesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListValuesOperationCompleted);
            }
            this.InvokeAsync("ListValues", new object[] {
                        request}, this.ListValuesOperationCompleted, userState);
        }
        
        private void OnListValuesOperationCompleted(object arg) {
            if ((this.ListValuesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListValuesCompleted(this, new ListValuesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/SaveChangeSet", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SaveChangeSetResponse SaveChangeSet(SaveChangeSetRequest request) {
            object[] results = this.Invoke("SaveChangeSet", new object[] {
                        request});
            return ((SaveChangeSetResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSaveChangeSet(SaveChangeSetRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SaveChangeSet", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public SaveChangeSetResponse EndSaveChangeSet(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SaveChangeSetResponse)(results[0]));
        }
        
        /// <remarks/>
        public void SaveChangeSetAsync(SaveChangeSetRequest request) {
            this.SaveChangeSetAsync(request, null);
        }
        
        /// <remarks/>
        public void SaveChangeSetAsync(SaveChangeSetRequest request, object userState) {
            if ((this.SaveChangeSetOperationCompleted == null)) {
                this.SaveChangeSetOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveChangeSetOperationCompleted);
            }
            this.InvokeAsync("SaveChangeSet", new object[] {
                        request}, this.SaveChangeSetOperationCompleted, userState);
        }
        
        private void OnSaveChangeSetOperationCompleted(object arg) {
            if ((this.SaveChangeSetCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaveChangeSetCompleted(this, new SaveChangeSetCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/ListDomains", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ListDomainsResponse ListDomains(ListDomainsRequest request) {
            object[] results = this.Invoke("ListDomains", new object[] {
                        request});
            return ((ListDomainsResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListDomains(ListDomainsRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ListDomains", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public ListDomainsResponse EndListDomains(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ListDomainsResponse)(results[0]));
        }
        
        /// <remarks/>
        public void ListDomainsAsync(ListDomainsRequest request) {
            this.ListDomainsAsync(request, null);
        }
        
        /// <remarks/>
        public void ListDomainsAsync(ListDomainsRequest request, object userState) {
            if ((this.ListDomainsOperationCompleted == null)) {
                this.ListDomainsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListDomainsOperationCompleted);
            }
            this.InvokeAsync("ListDomains", new object[] {
                        request}, this.ListDomainsOperationCompleted, userState);
        }
        
        private void OnListDomainsOperationCompleted(object arg) {
            if ((this.ListDomainsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListDomainsCompleted(this, new ListDomainsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/GetDomain", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ListDomainsResponse GetDomain(ListDomainsRequest request) {
            object[] results = this.Invoke("GetDomain", new object[] {
                        request});
            return ((ListDomainsResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetDomain(ListDomainsRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetDomain", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public ListDomainsResponse EndGetDomain(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ListDomainsResponse)(results[0]));
        }
        
        /// <remarks/>
        public void GetDomainAsync(ListDomainsRequest request) {
            this.GetDomainAsync(request, null);
        }
        
        /// <remarks/>
        public void GetDomainAsync(ListDomainsRequest request, object userState) {
            if ((this.GetDomainOperationCompleted == null)) {
                this.GetDomainOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDomainOperationCompleted);
            }
            this.InvokeAsync("GetDomain", new object[] {
                        request}, this.GetDomainOperationCompleted, userState);
        }
        
        private void OnGetDomainOperationCompleted(object arg) {
            if ((this.GetDomainCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDomainCompleted(this, new GetDomainCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/ValidateData", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SaveChangeSetResponse ValidateData(ListDomainsRequest request) {
            object[] results = this.Invoke("ValidateData", new object[] {
                        request});
            return ((SaveChangeSetResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginValidateData(ListDomainsRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ValidateData", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public SaveChangeSetResponse EndValidateData(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SaveChangeSetResponse)(results[0]));
        }
        
        /// <remarks/>
        public void ValidateDataAsync(ListDomainsRequest request) {
            this.ValidateDataAsync(request, null);
        }
        
        /// <remarks/>
        public void ValidateDataAsync(ListDomainsRequest request, object userState) {
            if ((this.ValidateDataOperationCompleted == null)) {
                this.ValidateDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateDataOperationCompleted);
            }
            this.InvokeAsync("ValidateData", new object[] {
                        request}, this.ValidateDataOperationCompleted, userState);
        }
        
        private void OnValidateDataOperationCompleted(object arg) {
            if ((this.ValidateDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ValidateDataCompleted(this, new ValidateDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/ReadUserConfiguration", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UserConfigurationResponse ReadUserConfiguration(UserConfigurationRequest request) {
            object[] results = this.Invoke("ReadUserConfiguration", new object[] {
                        request});
            return ((UserConfigurationResponse)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginReadUserConfiguration(UserConfigurationRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReadUserConfiguration", new object[] {
                        request}, callback, asyncState);
        }

        /// <remarks/>
        public UserConfigurationResponse EndReadUserConfiguration(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((UserConfigurationResponse)(results[0]));
        }

        /// <remarks/>
        public void ReadUserConfigurationAsync(UserConfigurationRequest request) {
            this.ReadUserConfigurationAsync(request, null);
        }

        /// <remarks/>
        public void ReadUserConfigurationAsync(UserConfigurationRequest request, object userState) {
            if ((this.ReadUserConfigurationOperationCompleted == null)) {
                this.ReadUserConfigurationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReadUserConfigurationOperationCompleted);
            }
            this.InvokeAsync("ReadUserConfiguration", new object[] {
                        request}, this.ReadUserConfigurationOperationCompleted, userState);
        }

        private void OnReadUserConfigurationOperationCompleted(object arg) {
            if ((this.ReadUserConfigurationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReadUserConfigurationCompleted(this, new ReadUserConfigurationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/WriteUserConfiguration", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool WriteUserConfiguration(UserConfigurationRequest request) {
            object[] results = this.Invoke("WriteUserConfiguration", new object[] {
                        request});
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginWriteUserConfiguration(UserConfigurationRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("WriteUserConfiguration", new object[] {
                        request}, callback, asyncState);
        }

        /// <remarks/>
        public bool EndWriteUserConfiguration(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public void WriteUserConfigurationAsync(UserConfigurationRequest request) {
            this.WriteUserConfigurationAsync(request, null);
        }

        /// <remarks/>
        public void WriteUserConfigurationAsync(UserConfigurationRequest request, object userState) {
            if ((this.WriteUserConfigurationOperationCompleted == null)) {
                this.WriteUserConfigurationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWriteUserConfigurationOperationCompleted);
            }
            this.InvokeAsync("WriteUserConfiguration", new object[] {
                        request}, this.WriteUserConfigurationOperationCompleted, userState);
        }

        private void OnWriteUserConfigurationOperationCompleted(object arg) {
            if ((this.WriteUserConfigurationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.WriteUserConfigurationCompleted(this, new WriteUserConfigurationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://PRIVITIA.Welfare.Common.MetaService/V1")]
    public class UserConfigurationResponse {
        private string keyValueField;

        /// <remarks/>
        public string KeyValue {
            get {
                return this.keyValueField;
            }
            set {
                this.keyValueField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://PRIVITIA.Welfare.Common.MetaService/V1")]
    public class UserConfigurationRequest {
        private string domainField;

        private string identityField;

        private string applicationKeyField;

        private string keyField;
        
        private string keyValueField;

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
        public string Identity {
            get {
                return this.identityField;
            }
            set {
                this.identityField = value;
            }
        }

        /// <remarks/>
        public string ApplicationKey {
            get {
                return this.applicationKeyField;
            }
            set {
                this.applicationKeyField = value;
            }
        }

        /// <remarks/>
        public string Key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }

        public string KeyValue {
            get {
                return this.keyValueField;
            }
            set {
                this.keyValueField = value;
            }
        }
    }
}

// The SearchWS client of the meta service's V1 search web service, used by ConfigurationSearch.
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;

namespace PRIVITIA.Welfare.Common.Configuration.ServiceAgents {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SearchWSSoap", Namespace="http://PRIVITIA.Welfare.Common.MetaService/V1")]
    public class SearchWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback SearchOperationCompleted;
        
        /// <remarks/>
        public SearchWS() {
            this.Url = "http://localhost:23610/PRIVITIA.Welfare.Common.MetaService/WS/V1/SearchWS.asmx";
        }
        
        /// <remarks/>
        public event SearchCompletedEventHandler SearchCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://PRIVITIA.Welfare.Common.MetaService/V1/Search", RequestNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", ResponseNamespace="http://PRIVITIA.Welfare.Common.MetaService/V1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SearchResponse Search(SearchRequest request) {
            object[] results = this.Invoke("Search", new object[] {
                        request});
            return ((SearchResponse)(results[0]));
        }
        
        /// <remarks/>
        public void SearchAsync(SearchRequest request) {
            this.SearchAsync(request, null);
        }
        
        /// <remarks/>
        public void SearchAsync(SearchRequest request, object userState) {
            if ((this.SearchOperationCompleted == null)) {
                this.SearchOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchOperationCompleted);
            }
            this.InvokeAsync("Search", new object[] {
                        request}, this.SearchOperationCompleted, userState);
        }
        
        private void OnSearchOperationCompleted(object arg) {
            if ((this.SearchCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchCompleted(this, new SearchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
    public partial class SearchRequest {
        
        private string domainField;
        
        private string pathField;
        
        private string keywordField;
        
        private bool searchGrandChildrenField;
        
        private string cultureField;
        
        private ConfigurationValueType[] typeListField;
        
        private SearchType searchOnTypeField;
        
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
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
        
        /// <remarks/>
        public string Keyword {
            get {
                return this.keywordField;
            }
            set {
                this.keywordField = value;
            }
        }
        
        /// <remarks/>
        public bool SearchGrandChildren {
            get {
                return this.searchGrandChildrenField;
            }
            set {
                this.searchGrandChildrenField = value;
            }
        }
        
        /// <remarks/>
        public string Culture {
            get {
                return this.cultureField;
            }
            set {
                this.cultureField = value;
            }
        }
        
        /// <remarks/>
        public ConfigurationValueType[] TypeList {
            get {
                return this.typeListField;
            }
            set {
                this.typeListField = value;
            }
        }
        
        /// <remarks/>
        public SearchType SearchOnType {
            get {
                return this.searchOnTypeField;
            }
            set {
                this.searchOnTypeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://PRIVITIA.Welfare.Common.MetaService/V1")]
    public enum SearchType {
        
        /// <remarks/>
        Node,
        
        /// <remarks/>
        Key,
        
        /// <remarks/>
        Value,
        
        /// <remarks/>
        All,
        
        /// <remarks/>
        DisplayName,
        
        /// <remarks/>
        DisplayNameOrKey,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://PRIVITIA.Welfare.Common.MetaService/V1")]
    public partial class SearchResponse {
        
        private ConfigurationValue[] configurationValuesField;
        
        /// <remarks/>
        public ConfigurationValue[] ConfigurationValues {
            get {
                return this.configurationValuesField;
            }
            set {
                this.configurationValuesField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    public delegate void SearchCompletedEventHandler(object sender, SearchCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SearchCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SearchCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public SearchResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SearchResponse)(this.results[0]));
            }
        }
    }
}

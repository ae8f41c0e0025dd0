namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="LogWSSoap", Namespace="http://logservice.example/cs/log")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BaseFilter))]
    public class LogWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback LogOperationCompleted;

        private System.Threading.SendOrPostCallback GetLogWithFilterOperationCompleted;

        private System.Threading.SendOrPostCallback ResetDBOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteMessageWithIDOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteMessageWithIDsOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteMessageOperationCompleted;

        private LogCompletedEventHandler logCompletedHandler;

        private GetLogWithFilterCompletedEventHandler getLogWithFilterCompletedHandler;

        private ResetDBCompletedEventHandler resetDBCompletedHandler;

        private DeleteMessageWithIDCompletedEventHandler deleteMessageWithIDCompletedHandler;

        private DeleteMessageWithIDsCompletedEventHandler deleteMessageWithIDsCompletedHandler;

        private DeleteMessageCompletedEventHandler deleteMessageCompletedHandler;
        
        /// <remarks/>
        public LogWS() {
            this.Url = "http://localhost:50503/WS/V1/LogWS.asmx";
        }
        
        /// <remarks/>
        public event LogCompletedEventHandler LogCompleted {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                logCompletedHandler = (LogCompletedEventHandler) System.Delegate.Combine(logCompletedHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                logCompletedHandler = (LogCompletedEventHandler) System.Delegate.Remove(logCompletedHandler, value);
            }
        }
        
        /// <remarks/>
        public event GetLogWithFilterCompletedEventHandler GetLogWithFilterCompleted {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                getLogWithFilterCompletedHandler = (GetLogWithFilterCompletedEventHandler) System.Delegate.Combine(getLogWithFilterCompletedHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                getLogWithFilterCompletedHandler = (GetLogWithFilterCompletedEventHandler) System.Delegate.Remove(getLogWithFilterCompletedHandler, value);
            }
        }
        
        /// <remarks/>
        public event ResetDBCompletedEventHandler ResetDBCompleted {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                resetDBCompletedHandler = (ResetDBCompletedEventHandler) System.Delegate.Combine(resetDBCompletedHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                resetDBCompletedHandler = (ResetDBCompletedEventHandler) System.Delegate.Remove(resetDBCompletedHandler, value);
            }
        }
        
        /// <remarks/>
        public event DeleteMessageWithIDCompletedEventHandler DeleteMessageWithIDCompleted {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                deleteMessageWithIDCompletedHandler = (DeleteMessageWithIDCompletedEventHandler) System.Delegate.Combine(deleteMessageWithIDCompletedHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                deleteMessageWithIDCompletedHandler = (DeleteMessageWithIDCompletedEventHandler) System.Delegate.Remove(deleteMessageWithIDCompletedHandler, value);
            }
        }
        
        /// <remarks/>
        public event DeleteMessageWithIDsCompletedEventHandler DeleteMessageWithIDsCompleted {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                deleteMessageWithIDsCompletedHandler = (DeleteMessageWithIDsCompletedEventHandler) System.Delegate.Combine(deleteMessageWithIDsCompletedHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                deleteMessageWithIDsCompletedHandler = (DeleteMessageWithIDsCompletedEventHandler) System.Delegate.Remove(deleteMessageWithIDsCompletedHandler, value);
            }
        }
        
        /// <remarks/>
        public event DeleteMessageCompletedEventHandler DeleteMessageCompleted {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                deleteMessageCompletedHandler = (DeleteMessageCompletedEventHandler) System.Delegate.Combine(deleteMessageCompletedHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                deleteMessageCompletedHandler = (DeleteMessageCompletedEventHandler) System.Delegate.Remove(deleteMessageCompletedHandler, value);
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://logservice.example/cs/log/Log", RequestNamespace="http://logservice.example/cs/log", ResponseNamespace="http://logservice.example/cs/log", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RequestResult Log(string application, string module, string domain, string user, string role, int PID, LogLevel logLevel, string ip, string message, string className, string methodName, string exception) {
            object[] results = this.Invoke("Log", new object[] {
                        application,
                        module,
                        domain,
                        user,
                        role,
                        PID,
                        logLevel,
                        ip,
                        message,
                        className,
                        methodName,
                        exception});
            return ((RequestResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLog(string application, string module, string domain, string user, string role, int PID, LogLevel logLevel, string ip, string message, string className, string methodName, string exception, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Log", new object[] {
                        application,
                        module,
                        domain,
                        user,
                        role,
                        PID,
                        logLevel,
                        ip,
                        message,
                        className,
                        methodName,
                        exception}, callback, asyncState);
        }
        
        /// <remarks/>
        public RequestResult EndLog(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RequestResult)(results[0]));
        }
        
        /// <remarks/>
        public void LogAsync(string application, string module, string domain, string user, string role, int PID, LogLevel logLevel, string ip, string message, string className, string methodName, string exception) {
            this.LogAsync(application, module, domain, user, role, PID, logLevel, ip, message, className, methodName, exception, null);
        }
        
        /// <remarks/>
        public void LogAsync(string application, string module, string domain, string user, string role, int PID, LogLevel logLevel, string ip, string message, string className, string methodName, string exception, object userState) {
            if ((this.LogOperationCompleted == null)) {
                this.LogOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLogOperationCompleted);
            }
            this.InvokeAsync("Log", new object[] {
                        application,
                        module,
                        domain,
                        user,
                        role,
                        PID,
                        logLevel,
                        ip,
                        message,
                        className,
                        methodName,
                        exception}, this.LogOperationCompleted, userState);
        }
        
        private void OnLogOperationCompleted(object arg) {
            if ((this.logCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.logCompletedHandler(this, new LogCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://logservice.example/cs/log/GetLogWithFilter", RequestNamespace="http://logservice.example/cs/log", ResponseNamespace="http://logservice.example/cs/log", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LogDSRequestResult GetLogWithFilter(LogFilter filter) {
            object[] results = this.Invoke("GetLogWithFilter", new object[] {
                        filter});
            return ((LogDSRequestResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetLogWithFilter(LogFilter filter, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetLogWithFilter", new object[] {
                        filter}, callback, asyncState);
        }
        
        /// <remarks/>
        public LogDSRequestResult EndGetLogWithFilter(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((LogDSRequestResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetLogWithFilterAsync(LogFilter filter) {
            this.GetLogWithFilterAsync(filter, null);
        }
        
        /// <remarks/>
        public void GetLogWithFilterAsync(LogFilter filter, object userState) {
            if ((this.GetLogWithFilterOperationCompleted == null)) {
                this.GetLogWithFilterOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLogWithFilterOperationCompleted);
            }
            this.InvokeAsync("GetLogWithFilter", new object[] {
                        filter}, this.GetLogWithFilterOperationCompleted, userState);
        }
        
        private void OnGetLogWithFilterOperationCompleted(object arg) {
            if ((this.getLogWithFilterCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getLogWithFilterCompletedHandler(this, new GetLogWithFilterCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://logservice.example/cs/log/ResetDB", RequestNamespace="http://logservice.example/cs/log", ResponseNamespace="http://logservice.example/cs/log", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RequestResult ResetDB() {
            object[] results = this.Invoke("ResetDB", new object[0]);
            return ((RequestResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginResetDB(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ResetDB", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public RequestResult EndResetDB(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RequestResult)(results[0]));
        }
        
        /// <remarks/>
        public void ResetDBAsync() {
            this.ResetDBAsync(null);
        }
        
        /// <remarks/>
        public void ResetDBAsync(object userState) {
            if ((this.ResetDBOperationCompleted == null)) {
                this.ResetDBOperationCompleted = new System.Threading.SendOrPostCallback(this.OnResetDBOperationCompleted);
            }
            this.InvokeAsync("ResetDB", new object[0], this.ResetDBOperationCompleted, userState);
        }
        
        private void OnResetDBOperationCompleted(object arg) {
            if ((this.resetDBCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.resetDBCompletedHandler(this, new ResetDBCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://logservice.example/cs/log/DeleteMessageWithID", RequestNamespace="http://logservice.example/cs/log", ResponseNamespace="http://logservice.example/cs/log", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RequestResult DeleteMessageWithID(int id) {
            object[] results = this.Invoke("DeleteMessageWithID", new object[] {
                        id});
            return ((RequestResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteMessageWithID(int id, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteMessageWithID", new object[] {
                        id}, callback, asyncState);
        }
        
        /// <remarks/>
        public RequestResult EndDeleteMessageWithID(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RequestResult)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteMessageWithIDAsync(int id) {
            this.DeleteMessageWithIDAsync(id, null);
        }
        
        /// <remarks/>
        public void DeleteMessageWithIDAsync(int id, object userState) {
            if ((this.DeleteMessageWithIDOperationCompleted == null)) {
                this.DeleteMessageWithIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteMessageWithIDOperationCompleted);
            }
            this.InvokeAsync("DeleteMessageWithID", new object[] {
                        id}, this.DeleteMessageWithIDOperationCompleted, userState);
        }
        
        private void OnDeleteMessageWithIDOperationCompleted(object arg) {
            if ((this.deleteMessageWithIDCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteMessageWithIDCompletedHandler(this, new DeleteMessageWithIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://logservice.example/cs/log/DeleteMessageWithIDs", RequestNamespace="http://logservice.example/cs/log", ResponseNamespace="http://logservice.example/cs/log", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RequestResult DeleteMessageWithIDs(int[] ids) {
            object[] results = this.Invoke("DeleteMessageWithIDs", new object[] {
                        ids});
            return ((RequestResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteMessageWithIDs(int[] ids, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteMessageWithIDs", new object[] {
                        ids}, callback, asyncState);
        }
        
        /// <remarks/>
        public RequestResult EndDeleteMessageWithIDs(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RequestResult)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteMessageWithIDsAsync(int[] ids) {
            this.DeleteMessageWithIDsAsync(ids, null);
        }
        
        /// <remarks/>
        public void DeleteMessageWithIDsAsync(int[] ids, object userState) {
            if ((this.DeleteMessageWithIDsOperationCompleted == null)) {
                this.DeleteMessageWithIDsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteMessageWithIDsOperationCompleted);
            }
            this.InvokeAsync("DeleteMessageWithIDs", new object[] {
                        ids}, this.DeleteMessageWithIDsOperationCompleted, userState);
        }
        
        private void OnDeleteMessageWithIDsOperationCompleted(object arg) {
            if ((this.deleteMessageWithIDsCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteMessageWithIDsCompletedHandler(this, new DeleteMessageWithIDsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://logservice.example/cs/log/DeleteMessage", RequestNamespace="http://logservice.example/cs/log", ResponseNamespace="http://logservice.example/cs/log", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RequestResult DeleteMessage(DeleteLogFilter filter) {
            object[] results = this.Invoke("DeleteMessage", new object[] {
                        filter});
            return ((RequestResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteMessage(DeleteLogFilter filter, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteMessage", new object[] {
                        filter}, callback, asyncState);
        }
        
        /// <remarks/>
        public RequestResult EndDeleteMessage(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RequestResult)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteMessageAsync(DeleteLogFilter filter) {
            this.DeleteMessageAsync(filter, null);
        }
        
        /// <remarks/>
        public void DeleteMessageAsync(DeleteLogFilter filter, object userState) {
            if ((this.DeleteMessageOperationCompleted == null)) {
                this.DeleteMessageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteMessageOperationCompleted);
            }
            this.InvokeAsync("DeleteMessage", new object[] {
                        filter}, this.DeleteMessageOperationCompleted, userState);
        }
        
        private void OnDeleteMessageOperationCompleted(object arg) {
            if ((this.deleteMessageCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteMessageCompletedHandler(this, new DeleteMessageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://logservice.example/cs/log")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LogDSRequestResult))]
    public class RequestResult {
        
        private string errorField;
        
        private bool resultField;
        
        /// <remarks/>
        public string Error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
        
        /// <remarks/>
        public bool Result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://logservice.example/cs/log")]
    public class LogDataFilterItem {
        
        private string dataItemField;
        
        private string valueField;
        
        private bool freeTextSearchField;
        
        /// <remarks/>
        public string DataItem {
            get {
                return this.dataItemField;
            }
            set {
                this.dataItemField = value;
            }
        }
        
        /// <remarks/>
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        /// <remarks/>
        public bool FreeTextSearch {
            get {
                return this.freeTextSearchField;
            }
            set {
                this.freeTextSearchField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://logservice.example/cs/log")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LogFilter))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteLogFilter))]
    public class BaseFilter {
        
        private LogDataFilterItem[] dataFilterField;
        
        private string freeTextSearchCommonField;
        
        private System.DateTime toDateField;
        
        private System.DateTime fromDateField;
        
        /// <remarks/>
        public LogDataFilterItem[] DataFilter {
            get {
                return this.dataFilterField;
            }
            set {
                this.dataFilterField = value;
            }
        }
        
        /// <remarks/>
        public string FreeTextSearchCommon {
            get {
                return this.freeTextSearchCommonField;
            }
            set {
                this.freeTextSearchCommonField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime ToDate {
            get {
                return this.toDateField;
            }
            set {
                this.toDateField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime FromDate {
            get {
                return this.fromDateField;
            }
            set {
                this.fromDateField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://logservice.example/cs/log")]
    public class DeleteLogFilter : BaseFilter {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://logservice.example/cs/log")]
    public class LogFilter : BaseFilter {
        
        private bool sortAscendingField;
        
        private long pageField;
        
        private long rowsPerPageField;
        
        private string sortByField;
        
        private bool pagingField;
        
        /// <remarks/>
        public bool SortAscending {
            get {
                return this.sortAscendingField;
            }
            set {
                this.sortAscendingField = value;
            }
        }
        
        /// <remarks/>
        public long Page {
            get {
                return this.pageField;
            }
            set {
                this.pageField = value;
            }
        }
        
        /// <remarks/>
        public long RowsPerPage {
            get {
                return this.rowsPerPageField;
            }
            set {
                this.rowsPerPageField = value;
            }
        }
        
        /// <remarks/>
        public string SortBy {
            get {
                return this.sortByField;
            }
            set {
                this.sortByField = value;
            }
        }
        
        /// <remarks/>
        public bool Paging {
            get {
                return this.pagingField;
            }
            set {
                this.pagingField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://logservice.example/cs/log")]
    public class LogDSRequestResult : RequestResult {
        
        private LogDS dataSetField;
        
        /// <remarks/>
        public LogDS DataSet {
            get {
                return this.dataSetField;
            }
            set {
                this.dataSetField = value;
            }
        }
    }
}

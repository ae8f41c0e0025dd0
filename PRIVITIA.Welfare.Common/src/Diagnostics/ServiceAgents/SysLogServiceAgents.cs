using System;
using System.Web.Services.Protocols;
using System.ComponentModel;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common.Diagnostics;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents;

namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents
{
    /// <summary xmlns="">
    ///<para>
    /// Result of an asynchronous invocation of the Log operation. 
    ///</para>
    ///</summary >
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class LogCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal LogCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.RequestResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.RequestResult)(this.results[0]));
            }
        }
    }
    /// <summary xmlns="">
    ///<para>
    /// Result of an asynchronous invocation of the GetLogWithFilter operation. 
    ///</para>
    ///</summary >
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetLogWithFilterCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal GetLogWithFilterCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public
            PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.LogDSRequestResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((
                        PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.LogDSRequestResult)(this.results[0]));
            }
        }
    }
    /// <summary xmlns="">
    ///<para>
    /// Result of an asynchronous invocation of the ResetDB operation. 
    ///</para>
    ///</summary >
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class ResetDBCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal ResetDBCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.RequestResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.RequestResult)(this.results[0]));
            }
        }
    }
    /// <summary xmlns="">
    ///<para>
    /// Result of an asynchronous invocation of the DeleteMessageWithID operation. 
    ///</para>
    ///</summary >
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class DeleteMessageWithIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal DeleteMessageWithIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.RequestResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.RequestResult)(this.results[0]));
            }
        }
    }
    /// <summary xmlns="">
    ///<para>
    /// Result of an asynchronous invocation of the DeleteMessageWithIDs operation. 
    ///</para>
    ///</summary >
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class DeleteMessageWithIDsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal DeleteMessageWithIDsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.RequestResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.RequestResult)(this.results[0]));
            }
        }
    }
    /// <summary xmlns="">
    ///<para>
    /// Result of an asynchronous invocation of the DeleteMessage operation. 
    ///</para>
    ///</summary >
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class DeleteMessageCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal DeleteMessageCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.RequestResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.RequestResult)(this.results[0]));
            }
        }
    }
}

// Client of an application's OperationalService (PRIVITIA.Welfare.Common.Web.Services.V1.IOperationalService),
// in the shape wsdl gives it: only the operations ResetManager and OperationalServiceActions call. The
// result types, nested in the client, carry the service's element names in the service's namespace.
namespace PRIVITIA.Welfare.Common.Meta.ServiceAgents {
    using System.Collections.Generic;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="OperationalServiceSoap", Namespace=OperationalWS.Namespace)]
    public class OperationalWS : SoapHttpClientProtocol {
        
        internal const string Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService";
        
        /// <remarks/>
        public OperationalWS(string url) {
            this.Url = url;
        }
        
        /// <remarks/>
        [SoapDocumentMethodAttribute(Namespace + "/ResetConfiguration", RequestNamespace=Namespace, ResponseNamespace=Namespace, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public OperationResult ResetConfiguration(string domain) {
            object[] results = this.Invoke("ResetConfiguration", new object[] {
                        domain});
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        [SoapDocumentMethodAttribute(Namespace + "/Install", RequestNamespace=Namespace, ResponseNamespace=Namespace, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public InstallationResult Install(string parameters) {
            object[] results = this.Invoke("Install", new object[] {
                        parameters});
            return ((InstallationResult)(results[0]));
        }
        
        /// <remarks/>
        [XmlTypeAttribute(Namespace=OperationalWS.Namespace)]
        public class OperationResult {
        
            /// <remarks/>
            public bool Succeeded { get; set; }
        
            /// <remarks/>
            public string Message { get; set; }
        }
    
        /// <remarks/>
        [XmlTypeAttribute(Namespace=OperationalWS.Namespace)]
        public class InstallationResult {
        
            /// <remarks/>
            public InstallationStep MainStep { get; set; }
        }
    
        /// <remarks/>
        [XmlTypeAttribute(Namespace=OperationalWS.Namespace)]
        public class InstallationStep {
        
            /// <remarks/>
            public string Name { get; set; }
        
            /// <remarks/>
            /// <summary>The name of the step's InstallationState (NotExecuted, Success, Failure ...).</summary>
            public string State { get; set; }
        
            /// <remarks/>
            public string Message { get; set; }
        
            /// <remarks/>
            public string CorrelationId { get; set; }
        
            /// <remarks/>
            public List<InstallationStep> Details { get; set; }
        }
    }
}

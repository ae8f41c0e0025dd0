// The data contracts of the SysLogWS service contract (SysLogClient.cs) that were not generated with it.
namespace PRIVITIA.Welfare.Common.SysLogClient {
    using System.Runtime.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SysLogResult", Namespace="http://schemas.datacontract.org/2004/07/PRIVITIA.Welfare.Common.SysLogService.Entities")]
    public partial class SysLogResult {
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SysLogResultCode Code { get; set; }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Text { get; set; }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SysLogItemContext", Namespace="http://schemas.datacontract.org/2004/07/PRIVITIA.Welfare.Common.SysLogService.Entities")]
    public partial class SysLogItemContext {
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Key { get; set; }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Value { get; set; }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SysLogItem", Namespace="http://schemas.datacontract.org/2004/07/PRIVITIA.Welfare.Common.SysLogService.Entities")]
    public partial class SysLogItem {
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SysLogItemContext[] SysLogItemContext { get; set; }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ItemID { get; set; }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Domain { get; set; }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SubDomain { get; set; }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime LogTime { get; set; }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LogLevel LogLevel { get; set; }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Facility Facility { get; set; }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Source { get; set; }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message { get; set; }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Content { get; set; }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HostName { get; set; }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CorrelationId { get; set; }
    }
}

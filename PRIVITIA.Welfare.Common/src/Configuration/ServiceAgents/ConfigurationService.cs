namespace PRIVITIA.Welfare.Common.Configuration.ServiceAgents {
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://PRIVITIA.Welfare.Common.MetaService/V1")]
    public enum ItemResult {
        
        /// <remarks/>
        Unknown,
        
        /// <remarks/>
        Succeeded,
        
        /// <remarks/>
        Failed,
        
        /// <remarks/>
        Failed_AlreadyExists,
        
        /// <remarks/>
        Failed_DoesNotExist,
        
        /// <remarks/>
        Failed_DataValidation,
        
        /// <remarks/>
        Failed_ReferenceValidation,
        
        /// <remarks/>
        RuleViolation,
        
        // the name callers of the meta contracts use for Succeeded
        Success = Succeeded,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://PRIVITIA.Welfare.Common.MetaService/V1")]
    public enum ItemState {
        
        /// <remarks/>
        Detached,
        
        /// <remarks/>
        Unchanged,
        
        /// <remarks/>
        Added,
        
        /// <remarks/>
        Deleted,
        
        /// <remarks/>
        Modified,
        
        /// <remarks/>
        Validated,
        
        // the name callers of the meta contracts use for Added
        New = Added,
        
        // the name callers of the meta contracts use for Unchanged (already stored)
        Persisted = Unchanged,
    }
}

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
    }
}

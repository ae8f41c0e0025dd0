using System.Xml.Serialization;
using System;

namespace PRIVITIA.Welfare.Common.Security.Publisher
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/PublishRequest.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("PublishRequestType", Namespace = "http://tempuri.org/PublishRequest.xsd", IsNullable = false)]
    public partial class PublishRequest
    {
        private System.DateTime notBeforeField;
        private System.DateTime notOnOrAfterField;
        private string uRLField;
        private string dataField;
        private string dataTypeField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime NotBefore
        {
            get
            {
                return this.notBeforeField;
            }
            set
            {
                this.notBeforeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime NotOnOrAfter
        {
            get
            {
                return this.notOnOrAfterField;
            }
            set
            {
                this.notOnOrAfterField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string URL
        {
            get
            {
                return this.uRLField;
            }
            set
            {
                this.uRLField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Data
        {
            get
            {
                return this.dataField;
            }
            set
            {
                this.dataField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DataType
        {
            get
            {
                return this.dataTypeField;
            }
            set
            {
                this.dataTypeField = value;
            }
        }

        public Assertion ToAssertion()
        {
            return new Assertion() { Data = this.Data, DataType = this.DataType, NotBefore = this.NotBefore, NotOnOrAfter = NotOnOrAfter, URL = this.URL };
        }
    }
}

using System.Xml.Serialization;

namespace PRIVITIA.Welfare.Common.Security.Publisher
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/PublishResponse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("PublishResponseType", Namespace = "http://tempuri.org/PublishResponse.xsd", IsNullable = false)]
    public partial class PublishResponse
    {
        private string redirectURLField;
        private string artifactField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RedirectURL
        {
            get
            {
                return this.redirectURLField;
            }
            set
            {
                this.redirectURLField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Artifact
        {
            get
            {
                return this.artifactField;
            }
            set
            {
                this.artifactField = value;
            }
        }
    }
}

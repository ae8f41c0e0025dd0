using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;
using MetaBindingType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.MetaBindingType;
using ImportCriteria = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ImportCriteria;
using ValueRealm = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ValueRealm;
namespace PRIVITIA.Welfare.Common.Configuration.ServiceAgents
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://PRIVITIA.Welfare.Common.MetaService/V1")]
    public class ConfigurationValue
    {
        private string _descriptionField;

        private string _displayNameField;

        private string _toolTipTextField;

        private string[] valueSelectionListField;

        private string toolTipTextField;

        private string displayNameField;

        private string descriptionField;

        private bool isSystemValueField;

        private State stateField;

        private string cultureField;

        private string keyField;

        private ConfigurationValueType typeField;

        private string valueField;

        private System.DateTime dateTimeField;

        private string userField;

        private bool hasCultureField;

        private string metaKeyFieldField;

        private string itemIdField;

        private MetaBindingType bindingField;

        private ImportCriteria importCriteriaField;

        private ValueRealm valueRealmField;

        private string validateInfoField;

        //Helper Field For Current System Value

		public string SystemValue
		{
			get
			{
				ConfigurationItem configurationValue = ConfigurationManager.SystemDomain.GetReader()[Key];
				if (configurationValue.Type == Contracts.MetaService.V1.ConfigurationValueType.Bool)
				{
					return configurationValue.GetBool().ToString();
				}
				else if (configurationValue.Type == Contracts.MetaService.V1.ConfigurationValueType.DateTime)
				{
					return configurationValue.GetDateTime().ToString();
				}
				else if (configurationValue.Type == Contracts.MetaService.V1.ConfigurationValueType.Html)
				{
					return configurationValue.GetHtml().ToString();
				}
				else if (configurationValue.Type == Contracts.MetaService.V1.ConfigurationValueType.Int)
				{
					return configurationValue.GetInt().ToString();
				}
				else if (configurationValue.Type == Contracts.MetaService.V1.ConfigurationValueType.List)
				{
					return configurationValue.GetNode().ToString();
				}
				else if (configurationValue.Type == Contracts.MetaService.V1.ConfigurationValueType.Node)
				{
					return configurationValue.GetNode().ToString();
				}
				else if (configurationValue.Type == Contracts.MetaService.V1.ConfigurationValueType.String)
				{
					return configurationValue.GetString().ToString();
				}
				return "";
			}
		}

        /// <summary>
        /// Returns the Key of the item.  Useful for list boxes
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Key;
        }
        
        /// <remarks/>
        public string _description
        {
            get
            {
                return this._descriptionField;
            }
            set
            {
                this._descriptionField = value;
            }
        }

        /// <remarks/>
        public string _displayName
        {
            get
            {
                return this._displayNameField;
            }
            set
            {
                this._displayNameField = value;
            }
        }

        /// <remarks/>
        public string _toolTipText
        {
            get
            {
                return this._toolTipTextField;
            }
            set
            {
                this._toolTipTextField = value;
            }
        }


        /// <remarks/>
        public string[] ValueSelectionList
        {
            get
            {
                return this.valueSelectionListField;
            }
            set
            {
                this.valueSelectionListField = value;
            }
        }

        /// <remarks/>
        public string ToolTipText
        {
            get
            {
                return this.toolTipTextField;
            }
            set
            {
                this.toolTipTextField = value;
            }
        }

        /// <remarks/>
        public string DisplayName
        {
            get
            {
                return this.displayNameField;
            }
            set
            {
                this.displayNameField = value;
            }
        }

        /// <remarks/>
        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        /// <remarks/>
        public bool IsSystemValue
        {
            get
            {
                return this.isSystemValueField;
            }
            set
            {
                this.isSystemValueField = value;
            }
        }

        /// <remarks/>
        public State State
        {
            get
            {
                return this.stateField;
            }
            set
            {
                this.stateField = value;
            }
        }

        /// <remarks/>
        public string Culture
        {
            get
            {
                return this.cultureField;
            }
            set
            {
                this.cultureField = value;
            }
        }

        /// <remarks/>
        public string Key
        {
            get
            {
                return this.keyField;
            }
            set
            {
                this.keyField = value;
            }
        }

        /// <remarks/>
        public ConfigurationValueType Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        /// <remarks/>
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        /// <remarks/>
        public System.DateTime DateTime
        {
            get
            {
                return this.dateTimeField;
            }
            set
            {
                this.dateTimeField = value;
            }
        }

        /// <remarks/>
        public string User
        {
            get
            {
                return this.userField;
            }
            set
            {
                this.userField = value;
            }
        }

        /// <remarks/>
        public bool HasCulture
        {
            get
            {
                return this.hasCultureField;
            }
            set
            {
                this.hasCultureField = value;
            }
        }

        public string MetaKeyField
        {
            get { return metaKeyFieldField; }
            set { metaKeyFieldField = value; }
        }

        public string ItemId
        {
            get { return itemIdField; }
            set { itemIdField = value; }
        }


        public MetaBindingType Binding
        {
            get { return bindingField; }
            set { bindingField = value; }
        }


        // Binding and ValueRealm have no member for 0 (not set), which the XmlSerializer cannot write:
        // an unset one is left out of the xml (the REST surrogate sends it empty)
        [System.Xml.Serialization.XmlIgnore]
        public bool BindingSpecified
        {
            get { return bindingField != 0; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool ValueRealmSpecified
        {
            get { return valueRealmField != 0; }
        }

        public ImportCriteria ImportCriteria
        {
            get { return importCriteriaField; }
            set { importCriteriaField = value; }
        }

        public ValueRealm ValueRealm
        {
            get { return valueRealmField; }
            set { valueRealmField = value; }
        }

        public string ValidateInfo
        {
            get { return validateInfoField; }
            set { validateInfoField = value; }
        }
    }
}

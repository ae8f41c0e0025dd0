/*
 * Configuration item holding HTML as an unparsed string, empty when created without a value.
 */
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;
namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// Encapsulates a configuration item that stores
    /// html items
    /// </summary>
    internal class ConfigurationHtmlItem : ConfigurationItem
    {
        #region constructors
        public ConfigurationHtmlItem(string name, string key, Contracts.MetaService.V1.State state)
            : base(name, key, ConfigurationValueType.Html, state)
        {
            _value = "";
        }
        public ConfigurationHtmlItem(string name, string key, string value, Contracts.MetaService.V1.State state)
            : base(name, key, ConfigurationValueType.Html, state)
        {
            _value = value;
        }
        #endregion
        #region override methods
        internal override void SetValue(string value)
        {
            // Stored as given with no parsing or checking, so a null value is kept and later
            // returned as null.
            _value = value;
        }
        public override string RawValue
        {
            // RawValue and GetHtml return the same string, because for this type the text form and
            // the typed value are one.
            get { return _value; }
        }
        public override string GetHtml()
        {
            return _value;
        } 
        #endregion
        #region private fields
        private string _value;
        #endregion
    }
}

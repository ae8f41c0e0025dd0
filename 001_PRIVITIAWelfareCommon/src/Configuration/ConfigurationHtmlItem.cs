namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// Encapsulates a configuration item that stores
    /// html items
    /// </summary>
    internal class ConfigurationHtmlItem : ConfigurationItem
    {
        #region constructors
        public ConfigurationHtmlItem(string name, string key, Common.Configuration.ServiceAgents.State state)
            : base(name, key, ConfigurationValueType.Html, state)
        {
            _value = "";
        }
        public ConfigurationHtmlItem(string name, string key, string value, Common.Configuration.ServiceAgents.State state)
            : base(name, key, ConfigurationValueType.Html, state)
        {
            _value = value;
        }
        #endregion
        #region override methods
        internal override void SetValue(string value)
        {
            _value = value;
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

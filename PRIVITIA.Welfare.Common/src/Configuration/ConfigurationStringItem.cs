/*
 * Configuration item that keeps its value as text and converts it on each typed read. String, HTML
 * and password reads return the text unchanged.
 */
using System;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;

namespace PRIVITIA.Welfare.Common.Configuration
{
    class ConfigurationStringItem : ConfigurationItem
    {
        string _value;

        public ConfigurationStringItem(string name, string key, Contracts.MetaService.V1.State state) :
            base(name, key, ConfigurationValueType.String, state)
        {
            // Starts as an empty string rather than null.
            _value = "";
        }

        public ConfigurationStringItem(string name, string key, string value, Contracts.MetaService.V1.State state) :
            base(name, key, ConfigurationValueType.String, state)
        {
            // Value is stored as given, null included.
            _value = value;
        }

        /// <summary>
        /// Unsafe method.  
        /// Should be used when composing ConfigurationItem object.
        /// </summary>
        /// <param name="value">Value</param>
        internal override void SetValue(string value)
        {
            _value = value;
        }

        public override string RawValue
        {
            get { return _value; }
        }

        public override string GetString()
        {
            return _value;
        }

        public override bool GetBool()
        {
           // Parses on every call: bool.Parse accepts "true" or "False" in any case and throws on
           // other text, while int.Parse and Convert.ToDateTime follow the current culture.
           return bool.Parse(_value);
        }

        public override int GetInt()
        {
            return int.Parse(_value);
        }

        public override DateTime GetDateTime()
        {
            return Convert.ToDateTime(_value);
        }

        public override string GetHtml()
        {
            return _value;
        }

        public override string GetPassword()
        {            
            return _value;
        }
    }
}

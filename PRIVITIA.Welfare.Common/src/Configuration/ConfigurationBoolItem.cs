/*
 * Configuration item holding a boolean, false unless one is given; SetValue parses text and
 * RawValue turns the value back into text.
 */
using System;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;

namespace PRIVITIA.Welfare.Common.Configuration
{
    internal class ConfigurationBoolItem : ConfigurationItem
    {
        private bool _value;
        public ConfigurationBoolItem(string name, string key, 
            Contracts.MetaService.V1.State state)
            : base(name, key, ConfigurationValueType.Bool, state)
        {
            _value = false;
        }

        public ConfigurationBoolItem(string name, string key, bool value, 
            Contracts.MetaService.V1.State state)
            : base(name, key, ConfigurationValueType.Bool, state)
        {
            _value = value;
        }
        internal override void SetValue(string value)
        {
            // Convert.ToBoolean accepts "true" or "false" in any case, gives false for null, and
            // throws FormatException for other text such as "1".
            _value = Convert.ToBoolean(value);
        }
        public override string RawValue
        {
            // Yields "True" or "False", which SetValue parses back.
            get { return _value.ToString(); }
        }
        public override bool GetBool()
        {
            return _value;
        }
    }
}

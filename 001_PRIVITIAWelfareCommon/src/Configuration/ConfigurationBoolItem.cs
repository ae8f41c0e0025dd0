using System;

namespace PRIVITIA.Welfare.Common.Configuration
{
    internal class ConfigurationBoolItem : ConfigurationItem
    {
        private bool _value;
        public ConfigurationBoolItem(string name, string key, 
            Common.Configuration.ServiceAgents.State state)
            : base(name, key, ConfigurationValueType.Bool, state)
        {
            _value = false;
        }

        public ConfigurationBoolItem(string name, string key, bool value, 
            Common.Configuration.ServiceAgents.State state)
            : base(name, key, ConfigurationValueType.Bool, state)
        {
            _value = value;
        }
        internal override void SetValue(string value)
        {
            _value = Convert.ToBoolean(value);
        }
        public override bool GetBool()
        {
            return _value;
        }
    }
}

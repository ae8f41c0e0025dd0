/*
 * Configuration item holding a 32-bit integer, zero unless one is given.
 */
using System;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;

namespace PRIVITIA.Welfare.Common.Configuration
{
    internal class ConfigurationIntItem : ConfigurationItem
    {
        private int _value;
        public ConfigurationIntItem(string name, string key, 
            Contracts.MetaService.V1.State state)
            : base(name, key, ConfigurationValueType.Int, state)
        {
            _value = 0;
        }

        public ConfigurationIntItem(string name, string key, int value, 
            Contracts.MetaService.V1.State state)
            : base(name, key, ConfigurationValueType.Int, state)
        {
            _value = value;
        }
        internal override void SetValue(string value)
        {
            // Convert.ToInt32 parses with the current culture, returns 0 for null, and throws
            // FormatException for text such as "1.5" and OverflowException beyond Int32, such as
            // "3000000000".
            _value = Convert.ToInt32(value);
        }
        public override string RawValue
        {
            // Written with the invariant culture so the text does not vary by machine; 42 becomes
            // "42".
            get { return _value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        }
        public override int GetInt()
        {
            return _value;
        }
    }
}

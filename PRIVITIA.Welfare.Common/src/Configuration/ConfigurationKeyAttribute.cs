using System;

namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// Provides a reflection based way to setup configuration for a property
    /// or field. If an invalid key is added or a key has been missed it throws
    /// an exception.
    /// </summary>
    /// 
    /// <version>06/08/2007</version>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, 
	   Inherited=true, AllowMultiple=true)]
    public class ConfigurationKeyAttribute: Attribute
    {
		/// <summary>
		/// Store the current configuration key
		/// </summary>
    	private string _key;
		/// <summary>
		/// This constructor initializes enforced configuration keys on fields
		/// and properties.
		/// </summary>
		/// <param name="key"></param>
        public ConfigurationKeyAttribute(string key)
        {
            _key = key;
        }
		/// <summary>
		/// Read-only access to the configuration key
		/// </summary>
        public string Key
        {
            get { return _key; }
        }
    }
}

using System;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;


namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// Encapsulates a configuration item that stores
    ///    dates and times
    /// </summary>
    internal class ConfigurationDateTimeItem : ConfigurationItem
    {
        #region constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="name">dat item name</param>
		/// <param name="key">date item key</param>
		/// <param name="state">date item state</param>
        public ConfigurationDateTimeItem(string name, string key, 
            Contracts.MetaService.V1.State state)
			: this(name, key, DateTime.Now, state)
		{			
		}

		/// <summary>
		/// Overloaded constructor to specify item initial value
		/// </summary>
		/// <param name="name">date item name</param>
		/// <param name="key">date item key</param>
		/// <param name="dateTime">date item initial value</param>
		/// <param name="state">date item state</param>
		public ConfigurationDateTimeItem(string name, string key, DateTime dateTime, 
            Contracts.MetaService.V1.State state)
            : base(name, key, ConfigurationValueType.DateTime, state)
        {
            _value =  dateTime;
        }
		#endregion
		#region private fields
		/// <summary>
		/// stores the date item value
		/// </summary>
		private DateTime _value;
		#endregion
		#region overrides
		/// <summary>
		/// sets the date item's value
		/// </summary>
		/// <param name="value"></param>
		internal override void SetValue(string value)
		{
			_value =  Convert.ToDateTime(value);
		}
		/// <summary>
		/// returns the date item's value
		/// </summary>
        public override string RawValue
        {
            get { return _value.ToString("o"); }
        }
        public override DateTime GetDateTime()
        {
            return _value;
        } 
		#endregion
	}
}

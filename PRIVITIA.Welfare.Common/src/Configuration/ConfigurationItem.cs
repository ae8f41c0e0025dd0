using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;

namespace PRIVITIA.Welfare.Common.Configuration
{
	/// <summary>
	/// Encapsulates a collection of ConfigurationItems and their children and implements
	/// an enumerator interface.
	/// 
	/// Provides both fixed (unchanging) and update versions of items.
	/// </summary>
	public abstract class ConfigurationItem : IConfigurationItem, IEnumerable<ConfigurationItem>, IEnumerator<ConfigurationItem>
	{
        #region constructors & destructor
		/// <summary>
        /// Constructor
		/// </summary>
        /// <param name="name">item name</param>
        /// <param name="key">item key</param>
        /// <param name="type">item type</param>
        /// <param name="state">item state</param>
        public ConfigurationItem(string name, string key, ConfigurationValueType type,
            Contracts.MetaService.V1.State state)
		{
			_type = type;
            _name = name;
            _key = key;
            _items = new List<ConfigurationItem>();
            _selectedIndex = -1;
            _state = state;
        }
		#endregion
        #region fields
        /// <summary>
        /// item name
        /// </summary>
        private readonly string _name;
        /// <summary>
        /// item full key
        /// </summary>
        private readonly string _key;
        /// <summary>
        /// item type
        /// </summary>
        private readonly ConfigurationValueType _type;
		/// <summary>
		/// item state
		/// </summary>
        private readonly Contracts.MetaService.V1.State _state;
        /// <summary>
        /// collection of item's child items
        /// </summary>
        private readonly List<ConfigurationItem> _items;
        /// <summary>
        /// index pointer
        /// </summary>
        private int _selectedIndex;
		#endregion
		#region properties
		/// <summary>
		/// item's short name 
		/// </summary>
		public string Name { get { return _name; } }
		/// <summary>
		/// item's full key eg Country.Menu.Home
		/// </summary>
		public string Key { get { return _key; } }
		/// <summary>
		/// stores the type of the item 
		/// </summary>
		public ConfigurationValueType Type { get { return _type; } }
		/// <summary>
		/// read-only access to the item state
		/// </summary>
		public Contracts.MetaService.V1.State State { get { return _state; } }
		/// <summary>
		/// stores the child items
		/// </summary>
		public List<ConfigurationItem> Items { get { return _items; } }
		IEnumerable<IConfigurationItem> IConfigurationItem.Items
		{
			get 
			{ 
				var convertedItems = from i in _items
					select (IConfigurationItem) i;
				
				return convertedItems.ToList<IConfigurationItem>(); 
			}
		}
		/// <summary>
		/// Returns the child item with the specified name. Throws InvalidKeyException if
		/// not found.
		/// </summary>
		/// <param name="itemName"></param>
        public ConfigurationItem this[string itemName]
        {
            get
            {
				var configurationItem = _items.Where(i => i.Name == itemName).FirstOrDefault();

				if (configurationItem == null)
					throw new InvalidKeyException(string.Format("Configuration key '{0}' does not contain item '{1}'", _key, itemName));

				return configurationItem;
            }
        }
		IConfigurationItem IConfigurationItem.this[string itemName]
		{
			get
            {
				var items = from i in _items
                        where i.Name == itemName
						select i;
				return items.FirstOrDefault();
            }
		}
		#endregion
        #region IEnumerable<ConfigurationItem>
        /// <summary>
        /// returns this item's enumerator
        /// </summary>
        IEnumerator<ConfigurationItem> IEnumerable<ConfigurationItem>.GetEnumerator()
        {
            Reset();
            return EnumerateItems();
        }

        /// <summary>
        /// enumerates the child items with its own index
        /// </summary>
        private IEnumerator<ConfigurationItem> EnumerateItems()
        {
            try
            {
                for (int i = 0; i < _items.Count; i++)
                    yield return _items[i];
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// not implemented
        /// </summary>
        /// <returns>throws an exception</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
        #endregion
        #region IEnumerator<ConfigurationItem>
        /// <summary>
        /// implements the current selected item 
        /// from the item's child items
        /// </summary>
        public ConfigurationItem Current
        {
            get
            {
                if (_selectedIndex < _items.Count)
                {
                    return _items[_selectedIndex];
                }
                else
                {
                    throw new Exception("Configuration item index is out of range.");
                }
            }
        }
        /// <summary>
        /// implements the object implementation for current item
        /// </summary>
        object IEnumerator.Current
        {
            get { return Current; }
        }
        /// <summary>
        /// increments the current item
        /// </summary>
        public bool MoveNext()
        {
            if ((_selectedIndex + 1) < _items.Count)
            {
                _selectedIndex++;
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// resets the current item
        /// </summary>
        public void Reset()
        {
            _selectedIndex = -1;
        }
        /// <summary>
        /// closes any open enumeration
        /// </summary>
        public void Dispose()
        {
            Close();
        }
        #endregion
        #region helper methods
        /// <summary>
        /// Turns a name (such as a host name) into one segment of a configuration key: every
        /// character other than a letter, a digit, '_' or '-' (the '.' of key paths included)
        /// becomes '_'.
        /// </summary>
        public static string SafeKey(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            char[] chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (!char.IsLetterOrDigit(chars[i]) && chars[i] != '_' && chars[i] != '-')
                {
                    chars[i] = '_';
                }
            }
            return new string(chars);
        }

		/// <summary>
		/// Checks if the specified item exists.
		/// </summary>
		/// <param name="itemName"></param>
		public bool ContainsItem(string itemName)
		{
            var items = from i in this._items
                        where i.Name == itemName
                        select i;

            return items.Any();
        }

        /// <summary>
        /// Gets the item and children with the specified name.
        /// Returns false if the item does not exist.
        /// </summary>
        /// <param name="itemName"></param>
		public bool TryGetItem(string itemName, out ConfigurationItem item)
		{
		    item = (from i in _items
		                 where i.Name == itemName
						 select i).FirstOrDefault();
			
			return (item != null);
		}


		public IConfigurationItem GetItem(string itemName)
		{
		    var item = (from i in _items
						 where i.Name == itemName
						 select i).FirstOrDefault();
			
			return item;
		}

        /// <summary>
        /// set item value (not implemented)
        /// </summary>
        /// <param name="value">value to set the item to</param>
        internal virtual void SetValue(String value)
        {
            throw new NotImplementedException();
        }
        #endregion
        #region get methods
        /// <summary>
        /// The item's value as text, as the meta service holds it; null for nodes.
        /// </summary>
        public virtual string RawValue
        {
            get { return null; }
        }
        /// <summary>
        /// Retrieves the string value of the current item (not implemented)
        /// </summary>
        /// <returns>throws an exception</returns>
        public virtual string GetString()
        {
            throw new InvalidCastException(string.Format("cannot cast {0} item to string", Type.ToString()));
        }
        /// <summary>
        /// Retrieves the int value of the current item (not implemented)
        /// </summary>
        /// <returns>Throws exception</returns>
        public virtual int GetInt()
        {
            throw new InvalidCastException(string.Format("cannot cast {0} item to int", Type.ToString()));
        }
        /// <summary>
        /// Retrieves the boolean value of the current item (not implemented)
        /// </summary>
        /// <returns>Current value</returns>
        public virtual bool GetBool()
        {
            throw new InvalidCastException(string.Format("cannot cast {0} item to bool", Type.ToString()));
        }
        /// <summary>
        /// Retrieves the datetime value of the current item (not implemented)
        /// </summary>
        /// <returns>Current value</returns>
        public virtual DateTime GetDateTime()
        {
            throw new InvalidCastException(string.Format("cannot cast {0} item to DateTime", Type.ToString()));
        }
        /// <summary>
        /// Retrieves the html value of the current item (not implemented)
        /// </summary>
        /// <returns>Current value</returns>
        public virtual string GetHtml()
        {
            throw new InvalidCastException(string.Format("cannot cast {0} item to Html", Type.ToString()));
        }
		/// <summary>
		/// Retrieves an Xml node item (not implemented)
		/// </summary>
		/// <returns>Current value</returns>
		public virtual ConfigurationNodeItem GetNode()
		{
			throw new InvalidCastException(string.Format("cannot cast {0} item to Configuration Node", Type.ToString()));
		}
		/// <summary>
		/// Gets a password for the current item (not implemented)
		/// </summary>
		public virtual string GetPassword()
		{
			throw new InvalidCastException(string.Format("cannot cast {0} item to password string", Type.ToString()));
		}
		/// <summary>
		/// cleans up the enumeration
		/// </summary>
		public virtual void Close()
        {
        }
        #endregion
        #region internal access methods
        /// <summary>
        /// clears the configuration items child items
        /// used internally to reset the configuration 
        /// data for a specific key
        /// </summary>
        protected void ClearChildren()
        {
            _items.Clear();
        }
        #endregion
    }
}

using System;
using System.Globalization;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Diagnostics;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;

namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// Class used to write values to MetaService.
    /// </summary>
    public class ConfigurationWriter : IConfigurationWriter, IDisposable
    {
        private ConfigurationDomain _domain;
        private CultureInfo _culture;
        private StateList<ConfigurationValue> _values;
        private SysLog _logger;
    

        /// <summary>
        /// Constructs a new instance of ConfigurationWriter.
        /// The CurrentCulture is used for getting values.
        /// </summary>
        /// <param name="domain">ConfigurationDomain</param>
        public ConfigurationWriter(ConfigurationDomain domain)
            : this(domain, CultureInfo.CurrentCulture)
        {
        }

        /// <summary>
        /// Constructs a new instance of ConfigurationWriter
        /// </summary>
        /// <param name="domain">domain</param>
        /// <param name="culture">culture</param>
        public ConfigurationWriter(ConfigurationDomain domain, CultureInfo culture)
        {
            _domain = domain;
            _culture = culture;
            _values = new StateList<ConfigurationValue>();
            _logger = new SysLog("ConfigurationWriter", domain.DomainId);
        }

        /// <summary>
        /// Gets the ChangeSet for all of the items in the StateList
        /// </summary>
        public StateList<ConfigurationValue> ChangeSet
        {
            get
            {
                    return _values;
            }
        }

        /// <summary>
        /// Adds a new value to the StateList with a specified state and key.
        /// </summary>
        /// <param name="state">The item state.</param>
        /// <param name="key">The Key.</param>
        /// <param name="value">The Value.</param>
        public void AddValue(State state, string key, string value)
        {
                AddValue(_culture.Name, state, key, value);
        }

        /// <summary>
        /// Adds a new value to the internal collection.
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="state"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void AddValue(string culture, State state, string key, string value)
        {
            ConfigurationValue newValue = new ConfigurationValue();
            newValue.State = state;
            newValue.Culture = culture;
            newValue.Key = key;
            newValue.Value = value;

            _values.Add(newValue);
        }

        /// <summary>
        /// Marks a value in the internal collection for deletion.
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="key"></param>
        public void RemoveValue(string culture, string key)
        {
            ConfigurationValue newValue = new ConfigurationValue();
            newValue.Culture = culture;
            newValue.Key = key;

            _values.Add(newValue);
            _values.SetItemState(newValue, ItemState.Deleted);
        }

        /// <summary>
        /// Flush all items in the Statelist to MetaService

        /// </summary>
        public void Flush()
        {
                StateList<ConfigurationValue> changeSet = _domain.SaveChangeSet(_values);
                AssertSuccess(changeSet);
                _values.Clear();
        }

        private void AssertSuccess(StateList<ConfigurationValue> result)
        {
            bool success = false;

            foreach (StateListItem<ConfigurationValue> item in result.RawList)
            {
                if (item.Result != ItemResult.Succeeded)
                {
                    success = true;
                    _logger.ReportWarning(item.Result + " " + item.Item.Key + ": " + item.ResultMessage);
                }
            }

            if (success)
            {
                throw new CommonException("Failed to write configuration values",
                    new ConfigurationWriterException("Failed to write configuration values", result));
            }
        }

        /// <summary>
        /// Not intended for externally purpose
        /// </summary>
        /// <param name="file"></param>
        public StateList<ConfigurationValue> FlushToFileWithReturn(string file)
        {
            StateList<ConfigurationValue> changeSet = XMLFileManager.SaveData(file, _values);
            _values.Clear();
            return changeSet;
        }

        /// <summary>
        /// Not intended for externally purpose
        /// </summary>
        /// <returns></returns>
        public StateList<ConfigurationValue> FlushWithReturn()
        {
            StateList<ConfigurationValue> changeSet = _domain.SaveChangeSet(_values);
            _values.Clear();
            return changeSet;
        }

        /// <summary>
        /// Calls flush.
        /// </summary>
        public void Close()
        {
            Flush();
        }

        /// <summary>
        /// Calls close.
        /// </summary>
        public void Dispose()
        {
            Close();
        }
    }
}

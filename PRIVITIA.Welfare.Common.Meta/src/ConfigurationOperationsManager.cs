/*
 * Gathers pending configuration changes for one key in one domain and saves them through the meta
 * and configuration services. KeyDescription holds the key being processed and its domain, storing
 * "System" as "*". ConfigurationOperationsManager fills two change lists: meta keys through
 * PrepateMetaKeyForListItem and AddMetas, and configuration values through PrepareNodeValue,
 * AddConfigurationValues or the ValueList setter, which replaces the whole list. SaveMeta and
 * SaveValues then send each list, and SaveValues uses the domain held by KeyDescription.
 */
using System;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Meta.ServiceAgents;
using PRIVITIA.Welfare.Common.Configuration;
using V1 = PRIVITIA.Welfare.Common.Contracts.MetaService.V1;
using V3 = PRIVITIA.Welfare.Common.Contracts.MetaService.V3;

namespace PRIVITIA.Welfare.Common.Meta
{
    public class KeyDescription
    {

        #region Private variable declarations
        private ConfigurationValue _keyToBeProcessed;
        private string _domain;
        private string _keySelected;
        private string _metaKeyRepresentation;
        #endregion
        #region Public poperties 

        public  ConfigurationValue KeyToBeProcessed
        {
            get
            {
                return _keyToBeProcessed;
            }
            set
            {
                _keyToBeProcessed = value;
            }
        }

        public string Domain
        {
            get
            {
                // The getter also rewrites a stored "System" into "*", which covers the
                // constructor, because it assigns the field directly without the setter's mapping;
                // new KeyDescription(v, "System").Domain gives "*".
                if (_domain == "System")
                {
                    _domain = "*";
                }
                return _domain;
            }
            set
            {
                if (value == "System")
                {
                    _domain = "*";
                }
                else
                {
                    _domain = value;
                }
            }
        }
        public string SelectedKey { 
            get{ 
                // Read on each access from the current KeyToBeProcessed, so it follows a later
                // replacement; a null value makes the read throw NullReferenceException.
                _keySelected = _keyToBeProcessed.Key;
                return _keySelected;
            }
        }
        public string MetaKeyRepresentation
        {
            get
            {
                _metaKeyRepresentation = _keyToBeProcessed.MetaKeyField;

                return _metaKeyRepresentation;
            }
        }

        #endregion

        #region Constructor
        public KeyDescription(ConfigurationValue  keyToBeProcessed,string domain)
        {
            _domain = domain;
            _keyToBeProcessed = keyToBeProcessed;
        }
        #endregion
    }

    public class ConfigurationOperationsManager
    {
        #region Private Variable Declarations
        KeyDescription _keyDescription ; 
        private StateList<ConfigurationValue> configurationValueList=new StateList<ConfigurationValue>();
        private StateList<V3.MetaKey> metaChangeSet = new  StateList<V3.MetaKey>();
        #endregion

        public KeyDescription KeyDetails {
            get {
                return _keyDescription;
            }
        }
        public StateList<ConfigurationValue> ValueList {  set { configurationValueList = value; } }

        public ConfigurationOperationsManager(ConfigurationValue  keyToBeProcessed,string domain)
        { 
            _keyDescription = new KeyDescription( keyToBeProcessed, domain);

        }

        /// <summary>
        /// Queues a Node meta key for the parent of the given key, with Digest "0"; key "a.b.n"
        /// queues "a.b". The key must contain a '.', otherwise LastIndexOf gives -1 and Substring
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public void PrepateMetaKeyForListItem(V3.MetaKey metaKey)
        {
            metaChangeSet.Add(
                    new  V3.MetaKey()
                    {
                        Binding = metaKey.Binding,
                        Digest = "0",
                        HasCulture = metaKey.HasCulture,
                        Key = metaKey.Key.Substring(0,metaKey.Key.LastIndexOf('.')),
                        Type = V3.ConfigurationValueType.Node,
                        ValueRealm = metaKey.ValueRealm
                    }
                    );
            
        }

        /// <summary>
        /// Queues an empty Entry named actualElement whose meta key is the parent of metaKey.Key,
        /// so the same '.' rule applies.
        /// </summary>
        public void PrepareNodeValue(V3.MetaKey metaKey,string actualElement)
            {
                    configurationValueList.Add(
                        new ConfigurationValue()
                        {
                            Culture = "*-*",
                            Binding = (V1.MetaBindingType)Enum.Parse(typeof(V1.MetaBindingType), Enum.GetName(typeof(V3.MetaBindingType), metaKey.Binding)),
                            Key = actualElement,
                            Value = string.Empty,
                            HasCulture = metaKey.HasCulture,
                            MetaKeyField = metaKey.Key.Substring(0, metaKey.Key.LastIndexOf('.')),
                            State = V1.State.New,
                            Type = V1.ConfigurationValueType.Entry,
                            ValueRealm = ((metaKey.ValueRealm == (V3.ValueRealm.System | V3.ValueRealm.Domain))
                                                    ? V1.ValueRealm.SystemDomain
                                                    // downscale to Configuration Service level:
                                                    : (V1.ValueRealm)Enum.Parse(typeof(V1.ValueRealm), Enum.GetName(typeof(V3.ValueRealm), metaKey.ValueRealm)))
                        }
                    );

                    configurationValueList.SetItemState(configurationValueList.Last(), ItemState.New);
                
            }

        #region public methods

        /// <summary>
        /// Example: ("a.b", 3) gives "a.b.3".
        /// </summary>
        public static string GetActualListItemFromListKey(string listKey, int number)
        {
            return listKey + "." + number;
        }
        /// <summary>
        /// Every segment that int.TryParse accepts becomes "n": "a.2.b.10" builds ".a.n.b.n" in the
        /// loop, and TrimStart yields "a.n.b.n"; "-1" also parses and becomes "n".
        /// </summary>
        public static string GetMetaKeyWithNumbersReplaces(string acutalKey)
        {
            string resultKey = string.Empty;
            string[] keyArray = acutalKey.Split('.');
            int number;
            for (int count = 0; count < keyArray.Length; count++)
            {
                number = -1;
                if (int.TryParse(keyArray[count], out number))
                {
                    keyArray[count] = "n";
                }
                resultKey = resultKey + '.' + keyArray[count];
            }
            return resultKey.TrimStart('.');
        }

        public StateList<V3.MetaKey> SaveMeta()
        {
            // A MetaManager with a new ExecutionContext is created on each call, and the queued
            // meta keys go to it as one change set.
            MetaManager metaManager = new MetaManager(new ExecutionContext());
            return metaManager.SaveMetaKeyChangeSet(metaChangeSet);
        }

        public StateList<Configuration.ServiceAgents.ConfigurationValue> SaveValues()
        {
            // The target domain is KeyDescription.Domain, so "System" arrives as "*";
            // ConfigurationManager.Reset runs after the save and before the result is returned.
            var result = ConfigurationManager.GetDomain(_keyDescription.Domain).SaveChangeSet(configurationValueList);
            ConfigurationManager.Reset();
            return result;
        }

        public void AddMetas(StateList<V3.MetaKey> metaKeys)
        {
            foreach (var metaKey in metaKeys)
            {
                metaChangeSet.Add(metaKey);
            }
        }

        public void AddConfigurationValues(StateList<ConfigurationValue> vals)
        {
            foreach (var val in vals)
            {
                configurationValueList.Add(val);
            }
        }

        #endregion

    }
}

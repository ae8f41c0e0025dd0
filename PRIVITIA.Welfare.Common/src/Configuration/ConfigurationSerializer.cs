/*
 * Writes an object, or a list of objects, into the domain's configuration. The base class turns
 * the input into a change set, the domain saves it, each returned item is checked, and
 * ConfigurationManager is reset afterwards.
 */
using System;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using System.Collections;
using System.Collections.Generic;


namespace PRIVITIA.Welfare.Common.Configuration
{
    public class ConfigurationSerializer : ConfigurationSerializerBase
    {


        public ConfigurationSerializer(Type type, IConfigurationDomain domain)
            : base(type, domain)
        {
        }


        public void Serialize(string rootKey, object t)
        {
            StateList<ServiceAgents.ConfigurationValue> changeSet = new StateList<ServiceAgents.ConfigurationValue>();


            SerializeRaw(changeSet, rootKey, t);

            StateList<ServiceAgents.ConfigurationValue> rsValues = Domain.SaveChangeSet(changeSet);

            // Reset below runs only when every item succeeded, because VerifyResult throws on the
            // first failure.
            VerifyResult(rsValues);

            ConfigurationManager.Reset();
        }

        public void SerializeList<T>(string rootKey, IEnumerable<T> list)
        {
            StateList<ServiceAgents.ConfigurationValue> changeSet = new StateList<ServiceAgents.ConfigurationValue>();

            SerializeRawList(changeSet, rootKey, list, typeof(T));

            StateList<ServiceAgents.ConfigurationValue> rsValues = Domain.SaveChangeSet(changeSet);

            VerifyResult(rsValues);

            ConfigurationManager.Reset();
        }

        /// <summary>
        /// Throws ApplicationException with the key and service message of the first item whose
        /// Result is not Succeeded; an empty result passes.
        /// </summary>
        private static void VerifyResult(StateList<ServiceAgents.ConfigurationValue> result)
        {
            foreach (StateListItem<ServiceAgents.ConfigurationValue> item in result.RawList)
            {
                if (item.Result != ItemResult.Succeeded)
                    throw new ApplicationException(String.Format("Failed to serialize {0}: {1}", item.Item.Key, item.ResultMessage));
            }
        }



    }
}

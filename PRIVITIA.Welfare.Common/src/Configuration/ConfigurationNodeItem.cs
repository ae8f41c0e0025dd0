/*
 * Serves as a tree node of type Node: it is created with no value, other items hang under it, and
 * any value later assigned to its key is dropped.
 */
using System.Xml.XPath;

using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;

namespace PRIVITIA.Welfare.Common.Configuration
{
    public class ConfigurationNodeItem : ConfigurationItem
    {
        public ConfigurationNodeItem(string name, string key, State state)
            : base(name, key, ConfigurationValueType.Node, state)
        {
        }

        /// <summary>
        /// Left empty so that a value that arrives for an existing node's key, for example through
        /// ConfigurationRootBase.AddValue, leaves the node unchanged.
        /// </summary>
        internal override void SetValue(string value)
        {
        }
    }
}

/*
 * Defines configuration items as a tree of named children, each readable through typed getters,
 * plus an internal feature-switch check keyed by domain and feature id.
 */
namespace PRIVITIA.Welfare.Common.Configuration
{
    using System;
    using System.Collections.Generic;

    public interface IConfigurationItem
    {
        string Name { get; }
        string Key { get; }

        ConfigurationValueType Type { get; }

        Configuration.ServiceAgents.State State { get; }

        IEnumerable<IConfigurationItem> Items { get; }

        /// <summary>
        /// Finds a child item by name; ContainsItem tests the same name first.
        /// </summary>
        IConfigurationItem this[string itemName] { get; }

        bool ContainsItem(string itemName);

        string GetString();
        int GetInt();
        bool GetBool();
        DateTime GetDateTime();
        string GetHtml();
        ConfigurationNodeItem GetNode();
        string GetPassword();
    }

    /// <summary>
    /// Internal, so only code in this assembly can query feature switches through it.
    /// </summary>
    internal interface IFeatureControl
    {
        /// <summary>
        /// Gets the configuration value of the specified feature id.
        /// </summary>
        bool HasFeature(String domain, String fid);
    }
}

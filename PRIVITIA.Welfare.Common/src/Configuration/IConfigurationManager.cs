/*
 * Defines configuration items as a tree of named children, each readable through typed getters,
 * plus an internal feature-switch check keyed by domain and feature id.
 */
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;
namespace PRIVITIA.Welfare.Common.Configuration
{
    using System;
    using System.Collections.Generic;

    public interface IConfigurationItem
    {
        string Name { get; }
        string Key { get; }

        ConfigurationValueType Type { get; }

        Contracts.MetaService.V1.State State { get; }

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
    /// Queries feature switches; FeatureControlImpl implements it over a configuration manager.
    /// </summary>
    public interface IFeatureControl
    {
        /// <summary>
        /// Gets the configuration value of the specified feature id.
        /// </summary>
        bool HasFeature(String domain, String fid);
        bool HasFeature(IConfigurationDomain domain, string fid);
        bool HasFeature(IConfigurationReader2 reader, string domainId, string fid);
        bool MissingFeature(IConfigurationDomain domain, string fid);
        bool MissingFeature(string domainId, string fid);
        bool MissingFeature(IConfigurationReader2 reader, string domainId, string fid);
    }
}

/*
 * Translates the legacy contract's configuration value type into the Velletec enum member of the
 * same name, one case per member, for LegacyConfigurationItem.Type. For example, Uri maps to Uri
 * and Group maps to Group. Because the match is by member name, renumbering either enum does not
 * change the result.
 */
using Velletec.MetaService.Client.Abstractions;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Configuration
{
    internal static  class LegacyConfigurationValueTypeMapper
    {
        public static ConfigurationValueType Convert(global::PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType configurationValueType)
        {
            switch (configurationValueType)
            {
                case global::PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType.Text:
                    return ConfigurationValueType.Text;
                case global::PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType.Property:
                    return ConfigurationValueType.Property;
                case global::PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType.Uri:
                    return ConfigurationValueType.Uri;
                case global::PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType.Group:
                    return ConfigurationValueType.Group;
                case global::PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType.Entity:
                    return ConfigurationValueType.Entity;
                case global::PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType.Reference:
                    return ConfigurationValueType.Reference;
                case global::PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType.Structure:
                    return ConfigurationValueType.Structure;
                case global::PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType.Number:
                    return ConfigurationValueType.Number;
                case global::PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType.Unspecified:
                    return ConfigurationValueType.Unspecified;
                // Any value outside the named members, such as an integer cast to the enum, also
                // becomes Unspecified, so the conversion never throws.
                default:
                    return ConfigurationValueType.Unspecified;
            }
        }
    }
}

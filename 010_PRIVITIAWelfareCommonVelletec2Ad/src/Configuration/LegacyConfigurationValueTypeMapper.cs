using Velletec.MetaService.Client.Abstractions;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Configuration
{
    internal static  class LegacyConfigurationValueTypeMapper
    {
        public static ConfigurationValueType Convert(global::PRIVITIA.Welfare.Common.Configuration.ConfigurationValueType configurationValueType)
        {
            switch (configurationValueType)
            {
                case global::PRIVITIA.Welfare.Common.Configuration.ConfigurationValueType.Text:
                    return ConfigurationValueType.Text;
                case global::PRIVITIA.Welfare.Common.Configuration.ConfigurationValueType.Property:
                    return ConfigurationValueType.Property;
                case global::PRIVITIA.Welfare.Common.Configuration.ConfigurationValueType.Uri:
                    return ConfigurationValueType.Uri;
                case global::PRIVITIA.Welfare.Common.Configuration.ConfigurationValueType.Group:
                    return ConfigurationValueType.Group;
                case global::PRIVITIA.Welfare.Common.Configuration.ConfigurationValueType.Entity:
                    return ConfigurationValueType.Entity;
                case global::PRIVITIA.Welfare.Common.Configuration.ConfigurationValueType.Reference:
                    return ConfigurationValueType.Reference;
                case global::PRIVITIA.Welfare.Common.Configuration.ConfigurationValueType.Structure:
                    return ConfigurationValueType.Structure;
                case global::PRIVITIA.Welfare.Common.Configuration.ConfigurationValueType.Number:
                    return ConfigurationValueType.Number;
                case global::PRIVITIA.Welfare.Common.Configuration.ConfigurationValueType.Unspecified:
                    return ConfigurationValueType.Unspecified;
                default:
                    return ConfigurationValueType.Unspecified;
            }
        }
    }
}

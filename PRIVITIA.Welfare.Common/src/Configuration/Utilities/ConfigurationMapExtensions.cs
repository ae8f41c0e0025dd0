using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents.V3;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;

namespace PRIVITIA.Welfare.Common.Configuration.Utilities
{
    /// <summary>
    /// Maps meta service values to configuration items, through the V3 provider mapper.
    /// </summary>
    internal static class ConfigurationMapExtensions
    {
        internal static IConfigurationItem Map(this ConfigurationValueTiny value)
        {
            return ProviderWsMapper.Map(value);
        }

        internal static State Map(this State state)
        {
            return ProviderWsMapper.Map(state);
        }
    }
}

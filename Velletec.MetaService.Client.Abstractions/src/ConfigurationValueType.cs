/*
 * The kinds of value a configuration key holds, as the legacy configuration names them.
 */
namespace Velletec.MetaService.Client.Abstractions
{
    public enum ConfigurationValueType
    {
        Unspecified,
        Text,
        Property,
        Uri,
        Group,
        Entity,
        Reference,
        Structure,
        Number
    }
}

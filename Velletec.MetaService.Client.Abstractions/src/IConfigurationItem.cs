/*
 * One configuration entry: its last name part, its full dotted key, its type, its raw value as
 * text, who may see it and its depth in the key tree (1 for a top-level key).
 */
namespace Velletec.MetaService.Client.Abstractions
{
    public interface IConfigurationItem
    {
        string Name { get; }

        string Key { get; }

        ConfigurationValueType Type { get; }

        string Value { get; }

        Visibility Visibility { get; }

        int Level { get; }
    }
}

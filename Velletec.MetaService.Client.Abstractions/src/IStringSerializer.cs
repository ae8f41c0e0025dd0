/*
 * Turns a value of T into text and back.
 */
namespace Velletec.MetaService.Client.Abstractions
{
    public interface IStringSerializer<T>
    {
        string Serialize(T value);

        T Deserialize(string value);
    }
}

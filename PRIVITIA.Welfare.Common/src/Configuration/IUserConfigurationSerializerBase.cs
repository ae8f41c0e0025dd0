/*
 * Reads and writes one type T by key; TryDeserialize reports success as a bool with the object in
 * its out parameter, and Serialize also returns a bool.
 */
namespace PRIVITIA.Welfare.Common.Configuration
{
    public interface IUserConfigurationSerializerBase<T>
    {
        T Deserialize(string key);

        bool TryDeserialize(string key, out T deserializedObject);

        bool Serialize(string key, T t);
    }
}

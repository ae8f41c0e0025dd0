/*
 * Stores and restores typed objects and lists under a root key, each Serialize form pairing with a
 * Deserialize form that takes the same key.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Configuration
{
    public interface IConfigurationSerializer
    {
        T Deserialize<T>(string rootKey);
        void Serialize<T>(string rootKey, T value);
        void SerializeList<T>(string rootKey, IEnumerable<T> values);
        List<T> DeserializeList<T>(string rootKey);
    }
}

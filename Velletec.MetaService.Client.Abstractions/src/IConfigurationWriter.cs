/*
 * Collects changes to one domain's configuration - keys and values added or removed - and sends
 * them on flush. Disposing flushes what is still pending.
 */
using System;
using System.Threading.Tasks;

namespace Velletec.MetaService.Client.Abstractions
{
    public interface IConfigurationWriter : IDisposable
    {
        void AddKey(string key, ConfigurationValueType type, BindingType binding, bool hasCulture, ValueRealm valueRealm);

        void AddValue(Visibility visibility, string key, string value, bool overrideExisting, Culture culture = null);

        void AddValues<T>(Visibility visibility, string rootKey, T obj, bool overrideExisting, Culture culture = null);

        void RemoveKey(string key);

        void RemoveValue(string key, Culture culture = null);

        void RemoveValues<T>(string rootKey, T obj, Culture culture = null);

        void RemoveValues(string rootKey);

        Task FlushAsync();

        Task<(bool succeeded, IConfigurationWriteResult result)> TryFlushAsync();
    }
}

/*
 * Adapts a legacy configuration writer to the Velletec IConfigurationWriter interface and passes
 * flushing through to the wrapped writer.
 */
using System;
using System.Threading.Tasks;
using Velletec.MetaService.Client.Abstractions;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Configuration
{
    public class LegacyConfigurationWriter : IConfigurationWriter
    {
        private readonly global::PRIVITIA.Welfare.Common.Configuration.IConfigurationWriter _writer;

        public LegacyConfigurationWriter(global::PRIVITIA.Welfare.Common.Configuration.IConfigurationWriter writer)
        {
            // A null writer is refused here, so Dispose and FlushAsync can rely on _writer being
            // set.
            _writer = writer ?? throw new ArgumentNullException(nameof(writer));
        }

        public void AddKey(string key, ConfigurationValueType type, BindingType binding, bool hasCulture, ValueRealm valueRealm)
        {
            throw new NotImplementedException();
        }

        public void AddValue(Visibility visibility, string key, string value, bool overrideExisting, Culture culture = null)
        {
            throw new NotImplementedException();
        }

        public void AddValues<T>(Visibility visibility, string rootKey, T obj, bool overrideExisting, Culture culture = null)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            // Disposing flushes pending changes to the wrapped writer but does not dispose it, so
            // the wrapped writer's lifetime stays with whoever created it.
            _writer.Flush();
        }

        public Task FlushAsync()
        {
            // The flush runs synchronously on the calling thread, and an already completed task is
            // returned, so awaiting it continues at once.
            _writer.Flush();
            return Task.CompletedTask;
        }

        public void RemoveKey(string key)
        {
            throw new NotImplementedException();
        }

        public void RemoveValue(string key, Culture culture = null)
        {
            throw new NotImplementedException();
        }

        public void RemoveValues<T>(string rootKey, T obj, Culture culture = null)
        {
            throw new NotImplementedException();
        }

        public void RemoveValues(string rootKey)
        {
            throw new NotImplementedException();
        }

        public Task<(bool succeeded, IConfigurationWriteResult result)> TryFlushAsync()
        {
            throw new NotImplementedException();
        }
    }
}

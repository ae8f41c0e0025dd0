/*
 * Adapts a Velletec IStringSerializer to the legacy ISerializer interface, so raw serialize and
 * deserialize calls pass straight through with no conversion in between.
 */
using PRIVITIA.Welfare.Common.Configuration;
using Velletec.MetaService.Client.Abstractions;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Configuration
{
    internal class LegacyConfigurationSerializer<T> : ISerializer<T>
    {
        private readonly IStringSerializer<T> _serializer;

        public LegacyConfigurationSerializer(IStringSerializer<T> serializer)
        {
            _serializer = serializer;
        }

        public string RawSerialize(T value) => _serializer.Serialize(value);

        public T RawDeserialize(string data) => _serializer.Deserialize(data);
    }
}

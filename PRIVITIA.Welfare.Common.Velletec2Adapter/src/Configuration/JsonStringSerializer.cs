/*
 * Adapts Newtonsoft.Json to the string serializer interface, turning values into JSON text and
 * back with default settings.
 */
using Newtonsoft.Json;
using Velletec.MetaService.Client.Abstractions;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Configuration
{
    internal class JsonStringSerializer<T> : IStringSerializer<T>
    {
        public string Serialize( T value )
        {
            return JsonConvert.SerializeObject( value );
        }

        public T Deserialize( string value )
        {
            return JsonConvert.DeserializeObject<T>( value );
        }
    }
}

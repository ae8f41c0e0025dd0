/*
 * Returns a single KeyValue string for a user configuration request.
 */
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V2
{
    public class UserConfigurationResponse
    {
        [DataMember]
        public string KeyValue;
    }
}

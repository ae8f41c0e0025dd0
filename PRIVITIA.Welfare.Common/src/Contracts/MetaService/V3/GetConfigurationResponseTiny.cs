/*
 * Returns configuration values as ConfigurationValueTiny entries, the same element type that the
 * bulk response groups by domain.
 */
using V1 = PRIVITIA.Welfare.Common.Contracts.MetaService.V1;
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable, DataContract]
    public class GetConfigurationResponseTiny
    {
        [DataMember]
        public ConfigurationValueTiny[] ConfigurationValues { get; set; }
    }
}

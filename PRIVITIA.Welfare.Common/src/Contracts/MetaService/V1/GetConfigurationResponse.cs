/*
 * Returns configuration entries as an array; the V3 response inherits it unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V1
{
    [Serializable, DataContract]
    public class GetConfigurationResponse
    {
        [DataMember]
        public ConfigurationValue[] ConfigurationValues { get; set; }
    }
}

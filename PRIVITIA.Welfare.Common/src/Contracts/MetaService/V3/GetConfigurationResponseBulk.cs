/*
 * Groups tiny configuration values by domain: the response holds an array of
 * ConfigurationValuesDomain, and each of these pairs a Domain name with its ConfigurationValueTiny
 * array.
 */
using V1 = PRIVITIA.Welfare.Common.Contracts.MetaService.V1;
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable, DataContract]
    public class ConfigurationValuesDomain
    {
        [DataMember]
        public string Domain { get; set; }
        [DataMember]
        public ConfigurationValueTiny[] ConfigurationValues { get; set; }
    }

    [Serializable, DataContract]
    public class GetConfigurationResponseBulk
    {
        [DataMember]
        public ConfigurationValuesDomain[] Domains { get; set; }
    }
}

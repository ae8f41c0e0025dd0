/*
 * Returns matching entries as a List, unlike GetConfigurationResponse, which uses an array.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V1
{
    [Serializable, DataContract]
    public class SearchResponse
    {
        [DataMember]
        public List<ConfigurationValue> ConfigurationValues { get; set; }
    }
}

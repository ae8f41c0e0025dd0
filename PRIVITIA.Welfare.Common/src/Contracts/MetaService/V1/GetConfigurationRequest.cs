/*
 * Asks for the configuration of a Key in a Domain, with separate Culture and UiCulture strings;
 * the V3 request extends this type with a Levels count.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V1
{
    [Serializable, DataContract]
    public class GetConfigurationRequest
    {
        [DataMember]
        public string UiCulture { get; set; }

        [DataMember]
        public string Culture { get; set; }

        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public string Key { get; set; }
    }
}

/*
 * Same members as SearchAllRequest: domain, path, keyword, grandchildren flag, culture and a
 * ConfigurationValueType list that stays null unless set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V1
{
    [Serializable, DataContract]
    public class SearchValueRequest
    {
        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public string Keyword { get; set; }

        [DataMember]
        public bool SearchGrandChildren { get; set; }

        [DataMember]
        public string Culture { get; set; }

        [DataMember]
        public List<ConfigurationValueType> TypeList { get; set; }
    }
}

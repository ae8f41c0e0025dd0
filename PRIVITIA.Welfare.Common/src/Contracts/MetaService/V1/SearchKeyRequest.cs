/*
 * The same five search parameters as the other V1 search requests (domain, path, keyword,
 * grandchildren flag and culture), but with no type list; SearchNodeRequest has the identical
 * shape.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V1
{
    [Serializable, DataContract]
    public class SearchKeyRequest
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
    }
}

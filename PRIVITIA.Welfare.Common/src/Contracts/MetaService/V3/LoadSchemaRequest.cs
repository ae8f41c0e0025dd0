/*
 * Request contract with a ParentKey and a flag saying whether grandchildren are included when a
 * schema is loaded.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public class LoadSchemaRequest
    {
        [DataMember]
        public string ParentKey { get; set; }

        [DataMember]
        public bool ShowGrandChildren { get; set; }
    }
}

/*
 * Request contract naming a ParentKey, a ConfigurationValueType and two flags, ShowGrandChildren
 * and Export, for loading a meta key change set.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public class LoadMetaKeyChangeSetRequest
    {
        [DataMember]
        public string ParentKey { get; set; }

        [DataMember]
        public bool ShowGrandChildren { get; set; }

        [DataMember]
        public ConfigurationValueType Type { get; set; }

        [DataMember]
        public bool Export { get; set; }
    }
}

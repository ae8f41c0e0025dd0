using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public class MetaServiceResult
    {
        [DataMember]
        public MetaServiceResultCode Code { get; set; }

        [DataMember]
        public string Text { get; set; }
    }
}

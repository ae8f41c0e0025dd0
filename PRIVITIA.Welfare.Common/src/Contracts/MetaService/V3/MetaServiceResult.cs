/*
 * Result contract pairing a MetaServiceResultCode with optional Text. The parameterless
 * constructor leaves Code at its enum default, and the other constructor sets it directly.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public class MetaServiceResult
    {
        public MetaServiceResult()
        {
        }

        public MetaServiceResult(MetaServiceResultCode code)
        {
            Code = code;
        }

        [DataMember]
        public MetaServiceResultCode Code { get; set; }

        [DataMember]
        public string Text { get; set; }
    }
}

/*
 * Response contract carrying a list of meta keys, which starts empty when the object is
 * constructed in code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public class MetaKeyChangeSetResponse
    {
        [DataMember]
        public List<MetaKey> MetaKeys { get; set; } = new List<MetaKey>();
    }
}

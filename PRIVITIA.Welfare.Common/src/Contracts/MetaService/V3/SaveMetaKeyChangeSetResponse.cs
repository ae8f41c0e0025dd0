/*
 * Response contract with the same shape as the save request: a list of StateListItem-wrapped meta
 * keys, created empty by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public class SaveMetaKeyChangeSetResponse
    {
        public SaveMetaKeyChangeSetResponse()
        {
            MetaKeys = new List<StateListItem<MetaKey>>();
        }

        [DataMember]
        public List<StateListItem<MetaKey>> MetaKeys { get; set; }
    }
}

/*
 * Response contract listing meta keys in StateListItem wrappers. Unlike the save types, this list
 * has no initial value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public class ValidateMetaDatabaseResponse
    {
        [DataMember]
        public List<StateListItem<MetaKey>> MetaKeys { get; set; }
    }
}

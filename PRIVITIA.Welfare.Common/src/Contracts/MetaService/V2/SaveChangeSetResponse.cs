/*
 * Returns the saved entries in the same StateListItem-wrapped form that the request used.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V2
{
    [DataContract]
    public class SaveChangeSetResponse
    {
        [DataMember]
        public List<StateListItem<V1.ConfigurationValue>> ConfigurationValues;
    }
}

/*
 * Returns the loaded change set as a list of V1 ConfigurationValue entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V2
{
    [DataContract]
    public class LoadChangeSetResponse
    {
        [DataMember]
        public List<V1.ConfigurationValue> ConfigurationValues;
    }
}

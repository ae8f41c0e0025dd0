/*
 * Lists configuration values under a Key in a Domain, with a grandchildren flag, culture, an
 * integer Level and a V1 type list, all held in public fields.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V2
{
    [DataContract]
    public class ListValuesRequest
    {
        [DataMember]
        public string Domain;

        [DataMember]
        public string Key;

        [DataMember]
        public bool ShowGrandChildren;

        [DataMember]
        public string Culture;

        [DataMember]
        public int Level;

        [DataMember]
        public List<V1.ConfigurationValueType> TypeList;
    }
}

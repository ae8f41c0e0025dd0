/*
 * Holds one string sequence per text member of ApiLogFilter (DomainIds, Consumers, Providers, Apis
 * and Methods), so the values for all of those criteria travel together in one object.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public class ApiLogFilterOptions
    {
        [DataMember]
        public IEnumerable<string> DomainIds { get; set; }

        [DataMember]
        public IEnumerable<string> Consumers { get; set; }

        [DataMember]
        public IEnumerable<string> Providers { get; set; }

        [DataMember]
        public IEnumerable<string> Apis { get; set; }

        [DataMember]
        public IEnumerable<string> Methods { get; set; }
    }
}

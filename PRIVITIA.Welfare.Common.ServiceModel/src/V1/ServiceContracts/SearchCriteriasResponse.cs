/*
 * Response of ISysLogAdministration.GetSearchCriterias, holding three string sequences.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class SearchCriteriasResponse
    {
        [MessageBodyMember]
        public IEnumerable<string> Sources { get; set; }
        [MessageBodyMember]
        public IEnumerable<string> Hosts { get; set; }
        /// <summary>
        /// Log levels travel as plain strings, not as SysLogLevel values.
        /// </summary>
        [MessageBodyMember]
        public IEnumerable<string> LogLevels { get; set; }
    }
}

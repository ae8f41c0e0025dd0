/*
 * Data contract that pairs a context id with a context name, both strings, in the namespace
 * derived by default.
 */
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1
{
    [DataContract]
    public class WorkingContextData
    {
        [DataMember]
        public string ContextId { get; set; }

        [DataMember]
        public string ContextName { get; set; }
    }
}

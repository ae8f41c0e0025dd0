/*
 * Serializable key/value pair carried in a log item's Context list, with both parts stored as
 * strings.
 */
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Diagnostics.Client
{
    [DataContract]
    internal class SysLogItemContext
    {
        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}

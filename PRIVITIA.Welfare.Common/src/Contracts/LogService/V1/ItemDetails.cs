/*
 * Pairs Message and Content strings; its contract namespace is the default one derived from the
 * CLR namespace.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [Serializable, DataContract]
    public class ItemDetails
    {
        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string Content { get; set; }
    }
}

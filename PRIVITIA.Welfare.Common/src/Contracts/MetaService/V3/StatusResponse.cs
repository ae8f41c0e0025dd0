/*
 * Response contract wrapping a single MetaServiceResult that holds the outcome code and text.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public class StatusResponse
    {
        [DataMember]
        public MetaServiceResult MetaServiceResult { get; set; }
    }
}

/*
 * Request whose ArtifactData travels in a SOAP header while the body carries a string dictionary
 * of user info.
 */
using System.ServiceModel;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.ServiceModel.Security;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class StoreStatisticsRequest
    {

        /// <summary>
        /// The header name and namespace are fixed here, so both sides must use exactly these
        /// values.
        /// </summary>
        [MessageHeader(Name = "ArtifactData", Namespace = "PRIVITIA.Welfare.Common.ServiceModel.Security")]
        public ArtifactData ArtifactData { get; set; }

        [MessageBodyMember]
        public Dictionary<string, string> UserInfo { get; set; }
    }
}

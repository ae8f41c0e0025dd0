/*
 * Reply body with a single Success flag, which is false by default.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class LogResponse
    {
        [MessageBodyMember]
        public bool Success { get; set; }
    }
}

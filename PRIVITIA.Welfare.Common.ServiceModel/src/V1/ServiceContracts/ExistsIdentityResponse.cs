/*
 * Reply body carrying a single bool, Exists, which is false by default.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class ExistsIdentityResponse
    {
        [MessageBodyMember]
        public bool Exists;
    }
}

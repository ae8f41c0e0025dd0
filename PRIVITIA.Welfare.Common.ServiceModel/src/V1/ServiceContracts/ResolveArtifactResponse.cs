/*
 * Reply body holding a single Token from the V1 data contracts namespace.
 */
using System.ServiceModel;
using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class ResolveArtifactResponse
    {
        [MessageBodyMember]
        public Token Token;
    }
}

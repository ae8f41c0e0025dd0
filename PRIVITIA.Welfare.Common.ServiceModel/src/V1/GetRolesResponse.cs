/*
 * Message contract whose SOAP body carries a single RoleList part.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1
{
    [MessageContract]
    public class GetRolesResponse
    {
        [MessageBodyMember]
        public RoleList RoleList { get; set; }
    }
}

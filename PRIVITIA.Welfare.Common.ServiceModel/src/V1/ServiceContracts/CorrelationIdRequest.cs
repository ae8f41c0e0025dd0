/*
 * Authenticated request whose body names one correlation id.
 * ISysLogAdministration.GetLogItemsFromCorrelationId uses it to fetch matching log items.
 */
using PRIVITIA.Welfare.Common.ServiceModel.Security;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class CorrelationIdRequest : AuthenticatedMessage
    {
        [MessageBodyMember]
        public string CorrelationId { get; set; }
    }
}

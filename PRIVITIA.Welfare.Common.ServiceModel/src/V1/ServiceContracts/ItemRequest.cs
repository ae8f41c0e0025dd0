/*
 * Names one log item by integer id; used by GetItemDetails as an external domain request.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class ItemRequest : Security.ExternalDomainRequest
    {
        [MessageBodyMember]
        public int ItemId { get; set; }
    }
}

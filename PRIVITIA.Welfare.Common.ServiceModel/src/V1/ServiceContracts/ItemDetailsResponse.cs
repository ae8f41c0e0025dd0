/*
 * Response of ISysLogAdministration.GetItemDetails, carrying one log item's content and a message
 * string.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class ItemDetailsResponse
    {
        [MessageBodyMember]
        public string Content { get; set; }

        [MessageBodyMember]
        public string Message { get; set; }
    }
}

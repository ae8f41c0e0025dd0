/*
 * Holds a login reply by passing its header and payload to MessageResponse.
 */
namespace PRIVITIA.Welfare.Common.TSS.MessageProtocol {
    internal class LoginMessageResponse : MessageResponse {
        public LoginMessageResponse(MessageHeader header, byte[] data) : base(header, data) { }
    }
}

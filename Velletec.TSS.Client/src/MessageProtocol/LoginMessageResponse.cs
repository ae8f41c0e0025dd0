/*
 * Marks a login reply; it reads nothing itself, so the whole data stays unread.
 */
namespace Velletec.TSS.Client.MessageProtocol
{
    internal class LoginMessageResponse : MessageResponse
    {
        public LoginMessageResponse(MessageHeader header, byte[] data) : base(header, data)
        {
        }
    }
}

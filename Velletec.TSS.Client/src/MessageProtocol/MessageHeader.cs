/*
 * Holds the four 32-bit header fields of a message; a new header gets Id set to HeaderId and the
 * other fields left at zero.
 */
namespace Velletec.TSS.Client.MessageProtocol
{
    internal class MessageHeader
    {
        public const uint HeaderId = 0xbb40e64d;

        public MessageHeader()
        {
            Id = HeaderId;
        }

        public uint Id { get; set; }
        public uint Length { get; set; }
        public uint Control { get; set; }
        public uint Key { get; set; }
    }
}

namespace PRIVITIA.Welfare.Common.TSS.MessageProtocol
{
    // Same wire header as Velletec.TSS.Client.MessageProtocol.MessageHeader (026); 011 keeps its own
    // copy because 026's is internal to another assembly of the same layer.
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

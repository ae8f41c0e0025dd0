namespace Velletec.TSS.Client.MessageProtocol
{
    /// <summary>The control word of a message header (as 011's MessageProtocol.ControlType).</summary>
    internal enum ControlType : uint
    {
        SimpleRequest = 1,
        SimpleResponse = 2,
        StreamDone = 160,
        PrivateConnect = 225,
        PrivateDisconnect = 226,
        PrivateConfirm = 227,
        Error = 255
    }
}

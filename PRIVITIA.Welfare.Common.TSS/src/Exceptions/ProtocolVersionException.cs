namespace PRIVITIA.Welfare.Common.TSS.Exceptions
{
    /// <summary>
    /// A reply carrying another protocol version than the client speaks.
    /// </summary>
    public class ProtocolVersionException : TssException
    {
        public ProtocolVersionException(int expected, int got)
            : base(string.Format("expected protocol version {0}. got protocol version {1}", expected, got))
        {
        }
    }
}

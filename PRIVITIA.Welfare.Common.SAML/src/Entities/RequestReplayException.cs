namespace PRIVITIA.Welfare.Common.SAML.Entities
{
    /// <summary>
    /// for replay attack report
    /// </summary>
    public class RequestReplayException : CommonException
    {
        public RequestReplayException(string message, string cid) : base(message, cid)
        {
        }
    }
}

using PRIVITIA.Welfare.Common.TSS.Entities;

namespace PRIVITIA.Welfare.Common.TSS.Exceptions
{
    /// <summary>
    /// A create or open of a security object that the server refused.
    /// </summary>
    public class TssOpenException : TssException
    {
        public string Id { get; private set; }

        public TssOpenException(Status status, string id)
            : base(status)
        {
            Id = id;
        }
    }
}

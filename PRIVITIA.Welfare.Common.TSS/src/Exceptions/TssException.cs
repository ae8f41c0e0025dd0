using System;
using PRIVITIA.Welfare.Common.TSS.Entities;

namespace PRIVITIA.Welfare.Common.TSS.Exceptions
{
    /// <summary>
    /// Error from the TSS client or a failed TSS request. Status carries the server status when
    /// one was read, otherwise code 0 with the message.
    /// </summary>
    public class TssException : Exception
    {
        public Status Status { get; private set; }

        public TssException(string message)
            : base(message)
        {
            Status = new Status { Code = 0, Description = message };
        }

        public TssException(string message, Exception innerException)
            : base(message, innerException)
        {
            Status = new Status { Code = 0, Description = message };
        }

        public TssException(Status status)
            : base(status.Description)
        {
            Status = status;
        }
    }
}

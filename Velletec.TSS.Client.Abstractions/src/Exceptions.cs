using System;

namespace Velletec.TSS.Client.Abstractions
{
    /// <summary>
    /// Error from the TSS client or a failed TSS request. Status carries the server status when
    /// one was read, otherwise code 0 with the message.
    /// </summary>
    public class TssException : Exception
    {
        public TssException(string message)
            : base(message)
        {
            Status = new Status(StatusCode.NoError, message);
        }

        public TssException(string message, Exception innerException)
            : base(message, innerException)
        {
            Status = new Status(StatusCode.NoError, message);
        }

        public TssException(Status status)
            : base(status?.Description)
        {
            Status = status ?? throw new ArgumentNullException(nameof(status));
        }

        public Status Status { get; }
    }

    /// <summary>A create or open of a security object that the server refused.</summary>
    public class TssOpenException : TssException
    {
        public TssOpenException(Status status, string id)
            : base(status)
        {
            Id = id;
        }

        public string Id { get; }
    }

    /// <summary>A script command that cannot run as written; the message names the command.</summary>
    public class ImportException : TssException
    {
        public ImportException(string name, string command)
            : base($"Invalid {name} command: {command}") => Command = command;

        public ImportException(string name, string command, Exception innerException)
            : base($"Invalid {name} command: {command}", innerException) => Command = command;

        public string Command { get; }
    }
}

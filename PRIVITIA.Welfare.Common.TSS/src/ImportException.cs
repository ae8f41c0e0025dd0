/*
 * Exception for an invalid command of a named kind; the message reads "Invalid {name} command:
 * {command}" and Command keeps the raw command text.
 */
namespace PRIVITIA.Welfare.Common.TSS;

using System;

using PRIVITIA.Welfare.Common.TSS.Exceptions;

public class ImportException : TssException
{
    public string Command { get; set; }

    public ImportException(string name, string command)
        : base($"Invalid {name} command: {command}") => Command = command;

    public ImportException(string name, string command, Exception innerException)
        : base($"Invalid {name} command: {command}", innerException) => Command = command;
}

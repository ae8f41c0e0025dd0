using System;
using System.Globalization;

namespace Velletec.TSS.Client.Abstractions
{
    /// <summary>A TSS status: its code and text.</summary>
    public class Status
    {
        public Status()
        {
        }

        public Status(StatusCode code, string description)
        {
            Code = code;
            Description = description;
        }

        public Status(int code, string description)
            : this((StatusCode)code, description)
        {
        }

        public StatusCode Code { get; set; }
        public string Description { get; set; }
    }

    /// <summary>The result of one script command: Command names it, Output is what it printed.</summary>
    public class ImportStatus : Status
    {
        public string Command { get; set; }
        public string Output { get; set; }
    }

    /// <summary>Receives each line an import engine reports (a command's result or output).</summary>
    public delegate void WriteReturnItem(string item);

    /// <summary>
    /// The id of a TSS session as the server hands it out at logon: "host|port|domain|session".
    /// Passed back as the password of "@SecurityId" to reopen the session on the server it names.
    /// </summary>
    public class SecurityId
    {
        private const int DefaultPort = 2100;

        private readonly string _value;

        public SecurityId(string value)
        {
            _value = value ?? throw new ArgumentNullException(nameof(value));
            var parts = value.Split('|');
            HostName = parts[0];
            Port = parts.Length > 1 && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var port)
                ? port
                : DefaultPort;
            TssDomain = parts.Length > 2 ? parts[2] : string.Empty;
        }

        public string HostName { get; }
        public int Port { get; }
        public string TssDomain { get; }

        public override string ToString() => _value;
    }

    public class IdAndType
    {
        public IdAndType(string id, string idType)
        {
            Id = id;
            IdType = idType;
        }

        public string Id { get; }
        public string IdType { get; }
    }

    public static class SecurityObjectTypeExtensions
    {
        /// <summary>
        /// The object type a script names: its number, or its name in any case ("Role", "TSS_ROLE").
        /// </summary>
        public static SecurityObjectType FromString(this string objectType)
        {
            var text = (objectType ?? string.Empty).Trim();
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number)
                && Enum.IsDefined(typeof(SecurityObjectType), number))
            {
                return (SecurityObjectType)number;
            }

            if (text.Length > 0 && !char.IsDigit(text[0]) && text[0] != '-'
                && Enum.TryParse(text, true, out SecurityObjectType type))
            {
                return type;
            }

            throw new TssException(string.Format("unknown object type: {0}", objectType));
        }
    }
}

using System;
using System.Globalization;

namespace PRIVITIA.Welfare.Common.TSS.Entities
{
    /// <summary>
    /// The id of a TSS session as the server hands it out at login: "host|port|domain|session".
    /// Passed back as the password of "@SecurityId" to reopen the session on the server it names.
    /// </summary>
    public class SecurityId
    {
        private readonly string _value;

        public SecurityId(string value)
        {
            _value = value ?? throw new ArgumentNullException(nameof(value));
            var parts = value.Split('|');
            Host = parts[0];
            Port = parts.Length > 1 && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var port)
                ? port
                : SecurityService.DefaultPort;
            Domain = parts.Length > 2 ? parts[2] : string.Empty;
        }

        public string Host { get; private set; }
        public int Port { get; private set; }
        public string Domain { get; private set; }

        public override string ToString() => _value;
    }
}

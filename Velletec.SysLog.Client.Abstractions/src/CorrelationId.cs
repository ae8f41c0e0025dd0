/*
 * Makes and compares correlation identifiers as immutable text values. A new one is the bytes of a
 * fresh Guid written as hex. Equality, hashing and both operators ignore letter case, so
 * identifiers that differ only in case match, including as dictionary keys.
 */
using System;
using System.Linq;
using System.Text;

namespace Velletec.SysLog.Client.Abstractions
{
    public readonly struct CorrelationId : IEquatable<CorrelationId>
    {
        /// <summary>
        /// Never assigned, so it is the default value, and its Value reads as empty.
        /// </summary>
        public static readonly CorrelationId Empty;
        private readonly string? _value;

        private CorrelationId(string value) => _value = value;

        /// <summary>
        /// A default instance holds a null field, so this falls back to an empty string and callers
        /// never see null.
        /// </summary>
        public string Value => _value ?? string.Empty;

        public static CorrelationId NewCorrelationId()
        {
            var builder = new StringBuilder(64);
            var guid = Guid.NewGuid();
            int i = 0;
            // The 16 bytes become 32 hex digits with a hyphen before bytes 3, 5, ..., 15. That
            // gives eight four-digit groups and 39 characters, grouped differently from
            // Guid.ToString().
            foreach (var b in guid.ToByteArray())
            {
                // now print out 2 hex digits per byte
                if (++i > 2)
                {
                    i = 1;
                    builder.Append('-');
                }
                if (b < 16)
                    builder.Append('0');
                builder.Append($"{b:X}");
            }
            #pragma warning disable CA1308
            return new CorrelationId(builder.ToString().ToUpper());
        }

        public override string ToString() => Value;

        public bool Equals(CorrelationId other) => string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object? obj) => obj is CorrelationId other && Equals(other);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Value);

        public static bool operator ==(CorrelationId left, CorrelationId right) => left.Equals(right);

        public static bool operator !=(CorrelationId left, CorrelationId right) => !left.Equals(right);

        public static implicit operator string(CorrelationId correlationId) => correlationId.ToString();
    }
}

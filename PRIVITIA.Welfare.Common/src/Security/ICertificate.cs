/*
 * A read-only view of a certificate that is disposable and comparable through IEquatable.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Issuer returns another ICertificate. Chain, SubjectChain and ThumbprintChain describe the
    /// same chain as certificates, subject strings and thumbprint strings.
    /// </summary>
    public interface ICertificate : IDisposable, IEquatable<ICertificate>
    {
        IEnumerable<ICertificate> Chain { get; }
        string FriendlyName { get; }
        bool HasPrivateKey { get; }
        ICertificate Issuer { get; }
        string IssuerName { get; }
        DateTime NotAfter { get; }
        DateTime NotBefore { get; }
        byte[] RawData { get; }
        string SerialNumber { get; }
        string Subject { get; }
        IEnumerable<string> SubjectChain { get; }
        string Thumbprint { get; }
        IEnumerable<string> ThumbprintChain { get; }
        int Version { get; }
    }
}

/*
 * Works directly on framework X509Certificate2 objects. AssertValid takes a certificate and the
 * issuers it accepts and returns void. GetSubjectProperty reads one named subject value.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    public interface IX509Helper2
    {
        void AssertValid(X509Certificate2 cert, IEnumerable<string> validIssuers);

        string GetSubjectProperty(X509Certificate2 cert, string property);
    }
}

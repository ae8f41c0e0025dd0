/*
 * Returns a SecureString. SecureString is IDisposable, so the receiver should dispose it.
 */
using System.Security;

namespace PRIVITIA.Welfare.Common.Security
{
    public interface ISecretFactory
    {
        SecureString Create();
    }
}

/*
 * GenerateValues outputs a key, nonce and timestamp string for a context. AuthenticateKey takes
 * those same four values and returns void.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    public interface IApplicationAuthorizationProvider
    {
        void AuthenticateKey(string context, string key, string nonce, string timestampString);
        void GenerateValues(string context, out string key, out string nonce, out string timestamp);
    }
}

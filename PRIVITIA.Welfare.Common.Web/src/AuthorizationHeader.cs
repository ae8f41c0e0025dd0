/*
 * Holds an authorization header's scheme and parameter as read-only values, storing an empty
 * string for a null argument so readers never see null.
 */
using PRIVITIA.Welfare.Common.Web;

namespace PRIVITIA.Welfare.Common.Web
{
    public class AuthorizationHeader : IAuthorizationHeader
    {
        public AuthorizationHeader(string scheme, string parameter)
        {
            Scheme = scheme ?? string.Empty;
            Parameter = parameter ?? string.Empty;
        }

        public string Scheme { get; }
        public string Parameter { get; }
    }
}

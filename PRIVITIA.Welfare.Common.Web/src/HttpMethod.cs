/*
 * Decides whether an HTTP method carries a body; only POST and PUT count, compared
 * case-insensitively.
 */
namespace PRIVITIA.Welfare.Common.Web
{
    public static class HttpMethod
    {
        public static bool MethodWithBody(string method)
        {
            method = method.ToUpperInvariant();

            return method == "POST" || method == "PUT";
        }
    }
}

/*
 * Read-only pair of strings: a scheme and a parameter.
 */
namespace PRIVITIA.Welfare.Common.Web
{
    public interface IAuthorizationHeader
    {
        string Scheme { get; }
        string Parameter { get; }
    }
}

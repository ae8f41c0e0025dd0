/*
 * Single operation taking the request context and returning a boolean.
 */
namespace PRIVITIA.Welfare.Common.Web.Security
{
    public interface IAccessTokenHandler
    {
        bool Handle(IHttpContext context);
    }
}

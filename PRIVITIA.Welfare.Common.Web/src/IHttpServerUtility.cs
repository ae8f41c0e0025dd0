/*
 * A contract holding one server utility call, ClearError, which clears the current request's
 * error.
 */
namespace PRIVITIA.Welfare.Common.Web
{
    public interface IHttpServerUtility
    {
        void ClearError();
    }
}

/*
 * Supplies auth data for REST calls and names the two browser client versions, V1 being the
 * default 0.
 */
namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST
{
    public interface IAuthDataFactory
    {
        AuthDataFactory.AuthData CreateAuthData();
    }

    public enum SysLogBrowserRestClientVersion
    {
        V1,
        V2
    }
}

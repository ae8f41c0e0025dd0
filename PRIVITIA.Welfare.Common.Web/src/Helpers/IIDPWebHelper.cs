/*
 * The identity portal's helpers: meta domain, network zone of an address, and sign-in and
 * password change through the configured authentication providers (IDPWebHelper implements it).
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Web.Security;

namespace PRIVITIA.Welfare.Common.Web.Helpers
{
    public interface IIDPWebHelper
    {
        string Domain { get; set; }
        int GetNetId(string domain, string ip);
        bool AuthenticateUser(string username, string password, string actor, string domain, out Dictionary<string, string> userInfo, string authType, List<Method> methodList);
        PRIVITIA.Welfare.Common.Security.AuthenticationResult AuthenticateUserEx(string username, string password, string actor, string domain, out Dictionary<string, string> userInfo, string authType, List<Method> methodList);
        bool ChangePassword(string newPassword, Dictionary<string, string> userInfo, string actor, string domain, string authType, List<Method> methodList);
    }
}

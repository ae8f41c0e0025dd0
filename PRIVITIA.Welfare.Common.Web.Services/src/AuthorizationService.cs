/*
 * Exposes a web method that returns a principal's roles by delegating to the virtual
 * OnGetAllUserRoles; the base version always returns an empty list, so a derived service overrides
 * it to supply real roles.
 */
using System.Security.Principal;
using System.Web;
using System.Web.Services;

using PRIVITIA.Welfare.Common.Security;

namespace PRIVITIA.Welfare.Common.Web.Services
{
    [WebService(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.AuthorizationService")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class AuthorizationService : WebService
    {
        [WebMethod]
        public System.Collections.Generic.List<string> GetAllUserRoles(PrincipalInformation principal)
        {
            return this.OnGetAllUserRoles(principal);
        }


        protected virtual System.Collections.Generic.List<string> OnGetAllUserRoles(PrincipalInformation principal)
        {
            return new System.Collections.Generic.List<string>();
        }        
         }
}

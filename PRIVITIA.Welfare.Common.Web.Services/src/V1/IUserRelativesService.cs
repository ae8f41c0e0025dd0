/*
 * Declares one Basic Profile 1.1 web method that returns the Relative entries listed for a person
 * id.
 */
using PRIVITIA.Welfare.Common.Web.Services.V1.ResultTypes;
using System.Collections.Generic;
using System.Web.Services;

namespace PRIVITIA.Welfare.Common.Web.Services.V1
{
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public interface IUserRelativesService
    {
        [WebMethod]
        List<Relative> ListRelatives(string personId);
    }
}

/*
 * A role provider the authorization module loads from a type:// URI (Factory<IRoleProvider>): it
 * gives the roles of the user whose properties it gets. (The WCF contract of the same name in
 * ServiceModel.V1 takes a GetRolesRequest instead.)
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public interface IRoleProvider
    {
        string[] GetRoles(Dictionary<string, string> properties);
    }
}

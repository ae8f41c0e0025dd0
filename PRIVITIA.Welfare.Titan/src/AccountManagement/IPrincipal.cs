/*
 * Members shared by wrapped user and group principals: naming properties, Save and Delete, group
 * lookup, and the underlying directory object through GetUnderlyingObject.
 */
using System.Collections.Generic;
using System.DirectoryServices;

namespace PRIVITIA.Welfare.Titan.AccountManagement
{
    public interface IPrincipal
    {
        string DisplayName { get; set; }
        string DistinguishedName { get; }
        string Name { get; set; }
        string SamAccountName {get; set; }
        string UserPrincipalName { get;set;}
        bool IsNull { get; }

        void Delete();
        IEnumerable<IPrincipal> GetGroups();
        object GetUnderlyingObject();
        void Save();
    }
}

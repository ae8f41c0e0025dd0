/*
 * Wraps a Principal behind IPrincipal, passing each property and call through to it. A wrapper
 * built on null reports IsNull, and all other members need a non-null principal.
 */
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;

namespace PRIVITIA.Welfare.Titan.AccountManagement
{
    /// <summary>
    /// IPrincipal over a System.DirectoryServices.AccountManagement.Principal; a null principal
    /// (nothing found) gives IsNull.
    /// </summary>
    public class PrincipalImpl : IPrincipal
    {
        private readonly Principal _principal;

        public string DisplayName
        {
            get { return _principal.DisplayName; }
            // Setters change only the in-memory principal; the directory is updated when Save is
            // called.
            set { _principal.DisplayName = value; }
        }

        public string DistinguishedName
        {
            get { return _principal.DistinguishedName; }
        }

        public string Name
        {
            get { return _principal.Name; }
            set { _principal.Name = value; }
        }

        public string SamAccountName
        {
            get { return _principal.SamAccountName; }
            set { _principal.SamAccountName = value; }
        }

        public string UserPrincipalName
        {
            get { return _principal.UserPrincipalName; }
            set { _principal.UserPrincipalName = value; }
        }

        public bool IsNull
        {
            get { return _principal == null; }
        }

        public PrincipalImpl(Principal principal)
        {
            _principal = principal;
        }

        public void Delete()
        {
            _principal.Delete();
        }

        public IEnumerable<IPrincipal> GetGroups()
        {
            // ToList runs the directory query at once, so the groups are read when GetGroups is
            // called, not when the result is enumerated. Each group is wrapped as PrincipalImpl,
            // not GroupPrincipalImpl.
            return _principal.GetGroups().Select(group => (IPrincipal)new PrincipalImpl(group)).ToList();
        }

        public object GetUnderlyingObject()
        {
            return _principal.GetUnderlyingObject();
        }

        public void Save()
        {
            _principal.Save();
        }
    }
}

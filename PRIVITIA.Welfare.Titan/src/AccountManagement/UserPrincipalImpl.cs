/*
 * Adapts the account management library's UserPrincipal to IUserPrincipal. The same object goes to
 * the base constructor and is kept in a field. Each user property reads or writes that object
 * directly. With this library, attribute changes stay in memory until the principal is saved. Sid,
 * CreatePrincipalSearcher and SetPassword all go through the same field, and Dispose releases it.
 */
using System.DirectoryServices.AccountManagement;

namespace PRIVITIA.Welfare.Titan.AccountManagement
{
    public class UserPrincipalImpl : PrincipalImpl, IUserPrincipal
    {
        private readonly UserPrincipal _userPrincipal;

        public string GivenName
        {
            get { return _userPrincipal.GivenName; }
            set { _userPrincipal.GivenName = value; }
        }

        public string Surname
        {
            get { return _userPrincipal.Surname; }
            set { _userPrincipal.Surname = value; }
        }

        public string HomeDirectory
        {
            get { return _userPrincipal.HomeDirectory; }
            set { _userPrincipal.HomeDirectory = value; }
        }

        public string HomeDrive
        {
            get { return _userPrincipal.HomeDrive; }
            set { _userPrincipal.HomeDrive = value; }
        }

        public bool? Enabled
        {
            get { return _userPrincipal.Enabled; }
            set { _userPrincipal.Enabled = value; }
        }

        public bool PasswordNeverExpires
        {
            get { return _userPrincipal.PasswordNeverExpires; }
            set { _userPrincipal.PasswordNeverExpires = value; }
        }

        public ISecurityIdentifier Sid
        {
            // A new wrapper is built on every read, so two reads give distinct objects around the
            // same Sid value.
            get { return new SecurityIdentifierImpl(_userPrincipal.Sid); }
        }

        public UserPrincipalImpl(UserPrincipal userPrincipal) : base(userPrincipal)
        {
            _userPrincipal = userPrincipal;
        }

        /// <summary>
        /// Hands out the library object itself, outside the interface, so changes made through it
        /// also show through this wrapper.
        /// </summary>
        public UserPrincipal GetInternalRepresentation()
        {
            return _userPrincipal;
        }

        public void Dispose()
        {
            // Guards Dispose so it does not call into a null wrapped principal.
            if (_userPrincipal != null)
            {
                _userPrincipal.Dispose();
            }
        }

        public IPrincipalSearcher CreatePrincipalSearcher()
        {
            // The searcher is built around this user, which serves as its query.
            return new PrincipalSearcherImpl(_userPrincipal);
        }

        public void SetPassword(string newPassword)
        {
            _userPrincipal.SetPassword(newPassword);
        }
    }
}

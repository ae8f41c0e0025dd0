/*
 * The identity of a user signed in by person id: the person id is the identity's name.
 */
using System.Security.Principal;

namespace PRIVITIA.Welfare.Common.Web
{
    public class PersonIdentity : GenericIdentity
    {
        public PersonIdentity(string personId, string authenticationType)
            : base(personId, authenticationType)
        {
        }

        public string PersonId
        {
            get { return Name; }
        }
    }
}

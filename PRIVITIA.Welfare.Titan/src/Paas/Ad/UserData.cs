/*
 * A plain holder for one user's TSS id, person identifiers, first name, surname, description and
 * unit, with no behavior of its own.
 */
using PRIVITIA.Welfare.Titan.Misc.Container;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
    public class UserData
    {
        public string TssId { get; set; }
        public Ssn Ssn { get; set; }
        public HsaId HsaId { get; set; }
        public List<PersonId> PersonIds { get; set; }
        public string FirstName { get; set; }
        public string SurName { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }
    }
}

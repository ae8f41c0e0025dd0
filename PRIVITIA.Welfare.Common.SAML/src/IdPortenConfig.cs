/*
 * Holds a list of IdPortenOnBehalfOf entries, each a display name with an identifier. The
 * constructor creates an empty list so the property starts non-null, and MetaList records its item
 * type.
 */
using PRIVITIA.Welfare.Common.Configuration;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.SAML
{
    public class IdPortenOnBehalfOf
    {
        public string DisplayName { get; set; }
        public string Identifier { get; set; }
    }

    public class IdPortenConfig
    {
        public IdPortenConfig()
        {
            OnBehalfOf = new List<IdPortenOnBehalfOf>();
        }

        [MetaList(typeof(IdPortenOnBehalfOf))]
        public List<IdPortenOnBehalfOf> OnBehalfOf { get; set; }
    }
}

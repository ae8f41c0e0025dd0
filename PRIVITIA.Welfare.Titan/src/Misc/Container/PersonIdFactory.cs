/*
 * Rebuilds a PersonId from a stored type name and id; the accepted names are the Type values that
 * Ssn and HsaId report.
 */
using System;

namespace PRIVITIA.Welfare.Titan.Misc.Container
{
    public static class PersonIdFactory
    {
        /// <summary>The person id of the given Type ("Ssn" or "HsaId").</summary>
        public static PersonId CreatePersionId(string type, string id)
        {
            switch (type)
            {
                case "Ssn":
                    return new Ssn(id);
                case "HsaId":
                    return new HsaId(id);
                default:
                    // Matching is exact and case-sensitive, so null or "ssn" ends here.
                    throw new ArgumentException("Unknown person id type: " + type, "type");
            }
        }
    }
}

/*
 * Validates a person id by the rules of a given culture (PersonId.IsValid under that culture).
 * With requireFullFormat the id must also be written in its full stored form, without separators
 * or a short year (e.g. 197001011234 for sv-SE, not 700101-1234), so that other ids of a similar
 * length are not taken for person ids.
 */
using System.Globalization;
using System.Threading;
using PRIVITIA.Welfare.Common.Formatters;

namespace PRIVITIA.Welfare.Common.Validators
{
    public static class PersonIdValidator
    {
        public static bool IsValid(string personId, CultureInfo culture, bool requireFullFormat)
        {
            if (string.IsNullOrEmpty(personId))
                return false;

            CultureInfo current = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = culture;
                if (requireFullFormat && PersonId.StripTransform(personId) != personId)
                    return false;
                return PersonId.IsValid(personId);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = current;
            }
        }
    }
}

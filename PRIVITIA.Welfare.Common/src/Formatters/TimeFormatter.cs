/*
 * Rounds to two decimals, then concatenates the floored integer part, a colon, and the last two
 * characters of the fraction formatted as 0.00.
 */
using System.Linq;

namespace PRIVITIA.Welfare.Common.Formatters
{
    public class TimeFormatter
    {
        public static string ToTimeString(double time)
        {
            return time.Round(2).Floor().ToInt32() + ":" + time.Round(2).DecimalPart().Round(2).Format("{0:0.00}").Last(2);
        }
    }
}

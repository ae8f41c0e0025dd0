using System;
using System.Linq;

namespace PRIVITIA.Welfare.Titan.Misc.Container
{
    /// <summary>
    /// A Swedish personal identity number, given as yymmdd-nnnn, yymmdd+nnnn (100 years or older),
    /// yyyymmddnnnn or yyyymmdd-nnnn; normalized to the twelve digits yyyymmddnnnn.
    /// </summary>
    public class Ssn : PersonId
    {
        public Ssn(string id) : base(id)
        {
        }

        public override string Type
        {
            get { return "Ssn"; }
        }

        public override string Normalized()
        {
            var id = Id();
            var digits = new string(id.Where(c => c != '-' && c != '+').ToArray());
            if (digits.Length != 10)
            {
                return digits;
            }
            // the century is the latest one that puts the birth date in the past (one more back for '+')
            var year = DateTime.Today.Year - (id.Contains('+') ? 100 : 0);
            var century = year / 100;
            if (int.TryParse(digits.Substring(0, 2), out var yy) && yy > year % 100)
            {
                century--;
            }
            return century + digits;
        }

        public override bool IsValid()
        {
            var normalized = Normalized();
            if (normalized.Length != 12 || !normalized.All(char.IsDigit))
            {
                return false;
            }
            var day = int.Parse(normalized.Substring(6, 2));
            if (day > 60)
            {
                day -= 60; // co-ordination number: the day plus 60
            }
            DateTime date;
            if (!DateTime.TryParseExact(normalized.Substring(0, 6) + day.ToString("00"), "yyyyMMdd", null,
                System.Globalization.DateTimeStyles.None, out date))
            {
                return false;
            }
            // Luhn check digit over yymmddnnn
            var sum = 0;
            for (var i = 2; i < 12; i++)
            {
                var d = (normalized[i] - '0') * (i % 2 == 0 ? 2 : 1);
                sum += d > 9 ? d - 9 : d;
            }
            return sum % 10 == 0;
        }
    }
}

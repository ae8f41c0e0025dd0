/*
 * Strips accents by decomposing the string into Unicode normalization form D and dropping every
 * non-spacing mark, so 'é' becomes 'e' and 'ö' becomes 'o'. Letters without a canonical
 * decomposition, such as 'ø', stay unchanged.
 */
using System;
using System.Text;
using System.Globalization;

namespace PRIVITIA.Welfare.Common.Formatters
{
    public class RemoveDiacritics
    {
        public static string Remove(string s)
        {
            //Assuming you pass a string
            string normalized = s.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < normalized.Length; i++)
            {
                Char c = normalized[i];
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }

            return sb.ToString();
        }
    }
}

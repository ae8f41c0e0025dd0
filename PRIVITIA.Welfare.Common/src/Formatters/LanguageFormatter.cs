using System;
using System.Globalization;

namespace PRIVITIA.Welfare.Common.Formatters
{
    public class LanguageFormatter
    {

        /// <summary>
        /// Selects the right language for the string from a string containing several ones
        /// </summary>
        /// <param name="instring">String containing language specific strings</param>
        /// <param name="culture">Culture to filter language to</param>
        /// <remarks>
        /// divides the instrin around ¤¤ string and chooses from the the enough number
        /// </remarks>
        /// <returns>language specific string</returns>
        public static string FilterLanguage(string instring, CultureInfo culture)
        {
            string languageString = instring;

            if (instring.Contains("¤¤"))
            {
                string[] languageStrings;
                string[] separator = new string[] { "¤¤" };

                languageStrings = instring.Split(separator, StringSplitOptions.RemoveEmptyEntries);


                if (languageStrings.Length > 1 && culture.Name.Equals("sv-FI"))
                {
                    languageString = languageStrings[1];
                }
                else
                {
                    languageString = languageStrings[0];
                }


            }

            return languageString;
        }
    }
}

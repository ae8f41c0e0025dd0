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
            string tempstring = instring;

            if (instring.Contains("¤¤"))
            {
                string[] tempArray;
                string[] separator = new string[] { "¤¤" };

                tempArray = instring.Split(separator, StringSplitOptions.RemoveEmptyEntries);


                if (tempArray.Length > 1 && culture.Name.Equals("sv-FI"))
                {
                    tempstring = tempArray[1];
                }
                else
                {
                    tempstring = tempArray[0];
                }


            }

            return tempstring;
        }
    }
}

using System;
using System.Globalization;

namespace PRIVITIA.Welfare.Common.Formatters
{
    public class DateTimeFormatter
    {
        /// <summary>
        /// Converts the string representation of the current thread's culture's date to the string representation
        /// short date. Appropriate culture specific digits are shown only, no format or other cultural representation
        /// </summary>
        /// <param name="dateTime">DateTime</param>
        /// <returns>String representation of date in short format</returns>
        public static string ToShortDateString(DateTime dateTime)
        {
            CultureInfo myCurrentCulture = CultureInfo.CurrentCulture;

            if (myCurrentCulture.Name.EndsWith("-FI"))
            {
                return dateTime.ToString("ddMMyy");
            }
            if (myCurrentCulture.Name.EndsWith("-SE"))
            {
                return dateTime.ToString("yyMMdd");
            }
            throw new FormatException("Unsupported culture: " + myCurrentCulture.Name);
        }
        public static string ToShortDateStringLongYear(DateTime dateTime)
        {
            CultureInfo myCurrentCulture = CultureInfo.CurrentCulture;

            if (myCurrentCulture.Name.EndsWith("-FI"))
            {
                return dateTime.ToString("ddMMyyyy");
            }
            if (myCurrentCulture.Name.EndsWith("-SE"))
            {
                return dateTime.ToString("yyyyMMdd");
            }
            throw new FormatException("Unsupported culture: " + myCurrentCulture.Name);
        }
        /// <summary>
        /// Converts the string representation of the current thread's culture's date to the string representation
        /// of the date with appropriate separators added
        /// </summary>
        /// <param name="dateTime">DateTime</param>
        /// <returns>String representation of date with appropriate separators</returns>
        public static string ToDateString(DateTime dateTime)
        {
            CultureInfo myCurrentCulture = CultureInfo.CurrentCulture;

            if (myCurrentCulture.Name.EndsWith("-FI"))
            {
                return dateTime.ToString("dd.MM.yyyy");
            }
            if (myCurrentCulture.Name.EndsWith("-SE"))
            {
                return dateTime.ToString("yyyy-MM-dd");
            }
            throw new FormatException("Unsupported culture: " + myCurrentCulture.Name);
        }

        /// <summary>
        /// Converts the string representation of the date and current thread's culture's time to the string representation
        /// of the date and short time, with appropriate culture specific separators and digits.
        /// </summary>
        /// <param name="dateTime">DateTime</param>
        /// <returns>String representation of short date and time</returns>
        public static string ToShortDateTimeString(DateTime dateTime)
        {
            return ToShortDateString(dateTime) + " " + dateTime.ToShortTimeString();
        }
        /// <summary>
        /// Converts the string representation of the date and current thread's culture's time to the string representation
        /// of the date with separators and short time, with appropriate culture specific separators and digits.
        /// </summary>
        /// <param name="dateTime">DateTime</param>
        /// <returns>String representation of date with separators and short time</returns>
        public static string ToLongDateTimeString(DateTime dateTime)
        {
            return ToDateString(dateTime) + " " + dateTime.ToShortTimeString();
        }
        /// <summary>
        /// Converts the current thread's culture's time to the string representation
        /// of the short time, with appropriate culture specific separators and digits.
        /// </summary>
        /// <param name="dateTime">DateTime</param>
        /// <returns>String representation of short time</returns>
        public static string ToShortTimeString(DateTime dateTime)
        {
            return dateTime.ToShortTimeString();
        }

    }
}

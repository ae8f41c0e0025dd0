/*
 * Builds a DateTime from a date string laid out as yyyyMMdd and a time string laid out as HHmmss
 * by fixed-position slicing, so time "073005" gives 07:30:05. Extra trailing characters are
 * ignored, and out-of-range parts make the DateTime constructor throw.
 */
using System;

namespace PRIVITIA.Welfare.Common.Formatters
{
    public class UpdateDateTime
    {
        public static DateTime ConvertToDateTime(string date, string time)
        {
            int year = Convert.ToInt32(date.Substring(0, 4));
            int month = Convert.ToInt32(date.Substring(4, 2));
            int day = Convert.ToInt32(date.Substring(6, 2));

            int hour = Convert.ToInt32(time.Substring(0, 2));
            int minute = Convert.ToInt32(time.Substring(2, 2));
            int sec = Convert.ToInt32(time.Substring(4, 2));

            return new DateTime(year, month, day, hour, minute, sec);
        }
    }
}

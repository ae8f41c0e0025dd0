/*
 * Converts installer level strings between the underscored text form and an integer, and
 * classifies them. The text form is three or four digits, an underscore, then six digits.
 * LevelToInt strips the underscore and Normalize restores it by length, so such values round-trip.
 */
using System;
using System.Text.RegularExpressions;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public static class VersionUtil
    {
        public static int LevelToInt(string levelStr)
        {
            // Null or empty text, and any text that still fails to parse once underscores are
            // removed, yields 0.
            if (string.IsNullOrEmpty(levelStr))
            {
                levelStr = "0";
            }

            int levelInt;
            if (!int.TryParse(levelStr.Replace("_", ""), out levelInt))
            {
                return 0;
            }

            return levelInt;
        }

        public static string LevelToString(int levelInt)
        {
            return Normalize(levelInt.ToString());
        }

        public static string Normalize(string level)
        {
            // Only 9- or 10-character strings without an underscore get one, after the first 3 or
            // 4 digits, so "123456789" becomes "123_456789"; anything else is returned unchanged.
            switch (level.Length)
            {
                case 9:
                    if (!level.Contains("_"))
                    {
                        return level.Substring(0, 3) + "_" + level.Substring(3);
                    }
                    break;

                case 10:
                    if (!level.Contains("_"))
                    {
                        return level.Substring(0, 4) + "_" + level.Substring(4);
                    }
                    break;
            }

            return level;
        }

        public static bool IsLevelFormatCorrect(string level)
        {
            // Accepts 3 to 4 digits and an underscore, followed either by one digit, "00", a digit
            // from 1 to 3 and two more digits, or by exactly 999300.
            var regex = new Regex(@"^\d{3,4}_(\d{1}00[123]\d{2}|999300)$", RegexOptions.None, TimeSpan.FromSeconds(10));
            return regex.IsMatch(level);
        }

        /// <summary>
        /// Splits the six characters after the underscore into two halves: the first must not be
        /// 999 and the second must start with 1 or 2, so "123_100150" (100 and 150) is a full
        /// version.
        /// </summary>
        public static bool IsFullVersion(string level)
        {
            var update = level.Split('_')[1];
            var unitid = update.Substring(0, 3);
            var upgrade = update.Substring(3, 3);
            return new Regex(@"^[12]\d{2}$", RegexOptions.None, TimeSpan.FromSeconds(10)).Match(upgrade).Success && !unitid.Equals("999");
        }

        /// <summary>
        /// Same split, but the second half must start with 3, as in "123_100350".
        /// </summary>
        public static bool IsUpdateVersion(string level)
        {
            var update = level.Split('_')[1];
            var unitid = update.Substring(0, 3);
            var upgrade = update.Substring(3, 3);
            return new Regex(@"^3\d{2}$", RegexOptions.None, TimeSpan.FromSeconds(10)).Match(upgrade).Success && !unitid.Equals("999");
        }
    }
}

/*
 * Tells from a browser's User-Agent whether it handles cookies with SameSite=None. Known clients
 * that reject such cookies or treat them as SameSite=Strict are: every browser on iOS 12, Safari
 * and embedded browsers on macOS 10.14, Chrome and Chromium 51 to 66, and UC Browser before 12.13.2.
 */
using System.Text.RegularExpressions;

namespace PRIVITIA.Welfare.Common.Validators
{
    public static class BrowserSettingValidator
    {
        private static readonly Regex Ios12 = new Regex(@"\(iP.+; CPU .*OS 12[_\d]*.*\) AppleWebKit\/");
        private static readonly Regex MacOs1014 = new Regex(@"\(Macintosh;.*Mac OS X 10_14[_\d]*.*\) AppleWebKit\/");
        private static readonly Regex MacSafari = new Regex(@"Version\/.* Safari\/");
        private static readonly Regex MacEmbedded = new Regex(@"^Mozilla\/[\.\d]+ \(Macintosh;.*Mac OS X [_\d]+\) AppleWebKit\/[\.\d]+ \(KHTML, like Gecko\)$");
        private static readonly Regex ChromiumBased = new Regex(@"Chrom(e|ium)");
        private static readonly Regex ChromiumVersion = new Regex(@"Chrom[^ \/]+\/(\d+)[\.\d]* ");
        private static readonly Regex UcBrowserVersion = new Regex(@"UCBrowser\/(\d+)\.(\d+)\.(\d+)[\.\d]* ");

        /// <summary>
        /// Checks run in a fixed order, and the first one that matches returns false. A null or
        /// empty User-Agent, or one that matches no check, returns true.
        /// </summary>
        public static bool DoesSupportSameSiteNone(string userAgent)
        {
            if (string.IsNullOrEmpty(userAgent))
                return true;

            if (Ios12.IsMatch(userAgent))
                return false;

            // On Mac OS X 10.14, only Safari or the bare embedded-browser form fails. MacEmbedded
            // must match the whole string, so other browsers on that OS pass.
            if (MacOs1014.IsMatch(userAgent) && (IsSafari(userAgent) || MacEmbedded.IsMatch(userAgent)))
                return false;

            Match chromium = ChromiumVersion.Match(userAgent);
            if (chromium.Success)
            {
                // Only the major version is captured. For "Chrome/66.0.3359.181 " the major is 66,
                // which is within 51 to 66, so the result is false.
                int major = int.Parse(chromium.Groups[1].Value);
                if (major >= 51 && major <= 66)
                    return false;
            }

            Match uc = UcBrowserVersion.Match(userAgent);
            if (uc.Success)
            {
                int major = int.Parse(uc.Groups[1].Value), minor = int.Parse(uc.Groups[2].Value), build = int.Parse(uc.Groups[3].Value);
                // Versions are compared as major, then minor, then build. 12.13.1 has build 1 < 2
                // and fails, 12.14.0 passes on minor 14 > 13, and any 11.x fails on the major
                // alone.
                if (major != 12 ? major < 12 : minor != 13 ? minor < 13 : build < 2)
                    return false;
            }

            return true;
        }

        private static bool IsSafari(string userAgent)
        {
            // A User-Agent that matches the Safari pattern but also names Chrome or Chromium is
            // not treated as Safari.
            return MacSafari.IsMatch(userAgent) && !ChromiumBased.IsMatch(userAgent);
        }
    }
}

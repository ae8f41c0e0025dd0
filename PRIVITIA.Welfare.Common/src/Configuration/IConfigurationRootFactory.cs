/*
 * Hands out configuration roots by domain and UI culture, with a fallback flag. It also clears
 * them at three widths: all, one domain, or one domain with a culture and a key filter.
 */
using System;
using System.Globalization;

namespace PRIVITIA.Welfare.Common.Configuration
{
    public interface IConfigurationRootFactory
    {
        IConfigurationRoot GetConfigurationRoot(IConfigurationDomain domain, CultureInfo uICulture, bool fallback);
        void Reset();
        void Reset(IConfigurationDomain domain);
        void Reset(IConfigurationDomain domain, CultureInfo culture, string keyFilter);

        DateTime ResetTimestamp { get; }
        int ResetRefreshPeriod { get; }
    }
}

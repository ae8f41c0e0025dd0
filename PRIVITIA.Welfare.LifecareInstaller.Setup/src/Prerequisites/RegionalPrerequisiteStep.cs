/*
 * Compares the machine's time zone and regional format with the values accepted for a country
 * code, giving a Warning with one instruction for each mismatch. The current settings are captured
 * on a short-lived worker thread into a RegionalSettings holder, then looked up in dictionaries
 * keyed by the lowercased country. Any exception, including an unknown country key, becomes
 * Invalid with the exception stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    public class RegionalPrerequisiteStep : BasePrerequisiteStep
    {
        public override string Name => "Regional validation.";
        public override IEnumerable<string> Dependencies => new List<string> { "Regional format, time zone and keyboard input method needs to be set to correct values" };

        private readonly string _country;

        /// <summary>
        /// Accepted culture names for each country, compared exactly and case-sensitively with
        /// CultureInfo.Name.
        /// </summary>
        private readonly Dictionary<string, string[]> _cultures = new Dictionary<string, string[]>() { { "se", new[] { "sv-SE", "sv-FI", "sv-AX" } },
                                                                                                       { "no", new[] { "se-NO", "nn-NO", "nb-NO" } },
                                                                                                       { "fi", new[] { "fi-FI", "sv-FI" } } };

        /// <summary>
        /// Accepted StandardName values for each country. The Swedish entry also lists localized
        /// names, because StandardName may be localized.
        /// </summary>
        private readonly Dictionary<string, string[]> _timeZones = new Dictionary<string, string[]>() { { "se", new[] { "W. Europe Standard Time", "W. Europe Daylight Time", "Västeuropa, normaltid", "Västeuropa, sommartid" } },
                                                                                                         { "no", new[] { "W. Europe Standard Time", "W. Europe Daylight Time" } },
                                                                                                         { "fi", new[] { "FLE Standard Time", "FLE Daylight Time" } } };

        private readonly Dictionary<string, string> _countryDescriptions = new Dictionary<string, string>() { { "se", "Swedish" },
                                                                                                              { "no", "Norwegian" },
                                                                                                              { "fi", "Finnish" } };

        /// <summary>
        /// Lowercasing lets the country key match the dictionaries whatever its case; a null
        /// country throws here.
        /// </summary>
        public RegionalPrerequisiteStep(string country)
        {
            _country = country.ToLower();
        }

        protected override PrerequisiteStepStatus OnValidate()
        {
            InstructionList.Clear();

            try
            {
                // ClearCachedData refreshes cached culture and time-zone information, so settings
                // changed since the process started are read afresh below.
                System.Threading.Thread.CurrentThread.CurrentCulture.ClearCachedData();

                // Join blocks until the thread has filled regionalSettings, so the checks below
                // never see a half-filled object.
                var thread = new Thread((settings) =>
                {
                    ((RegionalSettings)settings).CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                    ((RegionalSettings)settings).CurrentTimeZone = System.TimeZone.CurrentTimeZone;
                    ((RegionalSettings)settings).CurrentInputLanguage = InputLanguage.CurrentInputLanguage;
                });

                var regionalSettings = new RegionalSettings();

                thread.Start(regionalSettings);

                thread.Join();

                // A country missing from these dictionaries throws KeyNotFoundException, which the
                // catch below reports as Invalid.
                var description = _countryDescriptions[_country];
                var result = PrerequisiteStepStatus.Valid;

                // Both checks run, and each can add its own instruction. For example, under "se" a
                // "W. Europe Standard Time" zone with culture "en-US" gives one instruction and a
                // Warning. Mismatches never go beyond Warning.
                if (!_timeZones[_country].Any(t => t.Equals(regionalSettings.CurrentTimeZone.StandardName)))
                {
                    InstructionList.Add($"You should use a {description} time zone.");
                    result = PrerequisiteStepStatus.Warning;
                }

                if (!_cultures[_country].Any(c => c.Equals(regionalSettings.CurrentCulture.Name)))
                {
                    InstructionList.Add($"You need to use a {description} regional format.");
                    result = PrerequisiteStepStatus.Warning;
                }

                return result;
            }
            catch (Exception ex)
            {
                InstructionList.Add("Regional settings could not be read");
                Exception = ex;

                return PrerequisiteStepStatus.Invalid;
            }
        }

        private class RegionalSettings
        {
            public System.Globalization.CultureInfo CurrentCulture { get; set; }
            public TimeZone CurrentTimeZone { get; set; }
            public InputLanguage CurrentInputLanguage { get; set; }
        }
    }
}

/*
 * Turns on the features a licence grants in one configuration domain and records the licence
 * details there. Feature sections are the licence sections whose names end in "_FEATURES".
 * ParseFeatureLines turns their lines into key/value pairs, and ActivateFeatures writes the pairs
 * that differ from the domain. UpdateLicenseInformation then writes the licence key, the names,
 * the activation time and the customer guid, and maps the licence key to the domain in the system
 * domain. When a write fails because a setting has no definition, system values and, if needed,
 * derived meta keys are created before the domain write is retried. DeactivateLicensedFeatures and
 * FeaturesNotActivatedInDomain only compare the licence with the domain.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Principal;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Meta;
using WE.Deploy.Interfaces;
using ConfigurationException = PRIVITIA.Welfare.Common.Configuration.ConfigurationException;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using MetaConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V3.ConfigurationValueType;
using ExecutionContext = PRIVITIA.Welfare.Common.ExecutionContext;
// the reader with the item indexer (reader[key]) used below
using IConfigurationReader = PRIVITIA.Welfare.Common.Configuration.IConfigurationReader2;
using MetaKey = PRIVITIA.Welfare.Common.Contracts.MetaService.V3.MetaKey;
using MetaBindingType = PRIVITIA.Welfare.Common.Contracts.MetaService.V3.MetaBindingType;
using ValueRealm = PRIVITIA.Welfare.Common.Contracts.MetaService.V3.ValueRealm;

namespace WE.Deploy.Actions
{
    /// <summary>
    /// Works on the single domain named by DomainId. It writes domain values through writers taken
    /// per call, and writes system-domain values through _systemWriter.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LicenseFeatureActivator
    {
        /// <summary>
        /// Keys written by AddLicenseValues. AddLicenseMetaKeys creates their meta keys when a
        /// write fails.
        /// </summary>
        public const string LicenseKeyMetaKey = "Common.Domain.LicenseKey";
        public const string LicenseNameMetaKey = "Common.Domain.LicenseName";
        public const string LicenseActivationMetaKey = "Common.Domain.LicenseActivation";
        public const string CustomerNameMetaKey = "Common.Domain.CustomerName";
        /// <summary>
        /// Prefix of the system-domain key that maps a licence key to the domain it was activated
        /// in, for example "Common.Licenses.&lt;licence key&gt;".
        /// </summary>
        public const string LicensesKey = "Common.Licenses";
        public const string CustomerGuidMetaKey = "Common.Domain.CustomerGuid";
        /// <summary>
        /// Filled from the licence only when the domain already has this key with an empty value;
        /// see AddEduValues.
        /// </summary>
        public const string UnitedLinkCustomerGuidMetaKey = "Education.UnitedLink.Engine.CustomerGuid";
        /// <summary>
        /// Shared by every call on this instance. _systemWriter collects values for the system
        /// domain, not for DomainId, and _metaManager saves derived meta keys.
        /// </summary>
        private ISysLogBase _logger;
        private IConfigurationWriter _systemWriter;
        private IMetaManager _metaManager;

        public string DomainId { get; private set; }

        /// <summary>
        /// Builds the real collaborators: a logger for the domain, a writer for the system domain,
        /// and a meta manager running under an execution context for DomainId.
        /// </summary>
        public LicenseFeatureActivator(string domainId) : this(
            domainId,
            new SysLog("LicenseFeatureActivator", domainId),
            ConfigurationManager.SystemDomain.GetWriter(),
            new MetaManager(
                CreateExecutionContext(domainId)))
        {
        }

        /// <summary>
        /// Takes every collaborator from the caller so they can be replaced. No argument is checked
        /// for null here.
        /// </summary>
        public LicenseFeatureActivator(
            string domainId,
            ISysLogBase logger,
            IConfigurationWriter systemWriter,
            IMetaManager metaManager)
        {
            DomainId = domainId;
            _logger = logger;
            _systemWriter = systemWriter;
            _metaManager = metaManager;
        }


        /// <summary>
        /// Runs under a generic identity that has no roles, with the current culture and UI
        /// culture.
        /// </summary>
        static ExecutionContext CreateExecutionContext(string domainId)
        {
            return new ExecutionContext(new GenericConfigurationDomain(domainId),
                new GenericPrincipal(new GenericIdentity("LicanseFeatureActivator"), new string[0]),
                CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Lists each key that the licence sets to "true" but the domain lacks or holds as false,
        /// with duplicates across sections removed. The configuration cache for the domain is reset
        /// at the call, but the query is lazy, so sections are read and readers fetched only when
        /// the caller enumerates the result.
        /// </summary>
        public IEnumerable<string> FeaturesNotActivatedInDomain(ILicenseFile license)
        {
            ConfigurationManager.Reset(DomainId);

            return FeatureSections(license)
                .SelectMany(
                    s => FeaturesNotActivatedForSection(ConfigurationManager.GetReader(DomainId), license, s))
                .Distinct();
        }

        /// <summary>
        /// Activates every feature section of the licence, then records the licence information,
        /// using a reader and writer for DomainId.
        /// </summary>
        public ActivationResult ActivateLicense(ILicenseFile license)
        {
            var reader = ConfigurationManager.GetReader(DomainId);
            var domainWriter = ConfigurationManager.GetDomain(DomainId).GetWriter();
            return ActivateLicense(reader, domainWriter, license);
        }

        /// <summary>
        /// Activates only the section named product + "_FEATURES", then records the licence
        /// information.
        /// </summary>
        public ActivationResult ActivateLicense(ILicenseFile license, string product)
        {
            var reader = ConfigurationManager.GetReader(DomainId);
            var domainWriter = ConfigurationManager.GetDomain(DomainId).GetWriter();
            return ActivateLicense(reader, domainWriter, license, product);
        }

        /// <summary>
        /// Each section is activated and flushed on its own, so a failure in a later section leaves
        /// earlier sections written. The results are merged in place by ActivationResult.Concat,
        /// not by LINQ.
        /// </summary>
        public ActivationResult ActivateLicense(
            IConfigurationReader reader,
            IConfigurationWriter domainWriter,
            ILicenseFile license)
        {
            var result = new ActivationResult();
            foreach (var section in FeatureSections(license))
            {
                result.Concat(ActivateFeatures(reader, domainWriter, license, section));
            }

            // Runs only after every section succeeded. An exception from ActivateFeatures skips
            // it.
            UpdateLicenseInformation(reader, domainWriter, license);
            return result;
        }

        /// <summary>
        /// Removes from the domain every feature it marks as licensed that no feature section of
        /// the licence still lists. Returns the removed keys.
        /// </summary>
        public IEnumerable<string> DeactivateLicensedFeatures(ILicenseFile license)
        {
            var deactivatedFeatures = new List<string>();
            var reader = ConfigurationManager.GetDomainReader(DomainId, null);
            var domainWriter = ConfigurationManager.GetDomain(DomainId).GetWriter();

            // Materialised once, because it is searched for every domain feature in the loop
            // below.
            var licensedFeaturesInLicense = GetLicensedFeaturesFromLicense(license).ToList();

            var licensedFeaturesInDomain = GetLicensedFeaturesFromDomain(reader);
            foreach (var licensedFeatureInDomain in licensedFeaturesInDomain)
            {
                // The names are compared with case ignored, so "A.Licensed" in the licence keeps
                // "a.licensed" in the domain.
                if (licensedFeaturesInLicense.All(l => !l.Equals(licensedFeatureInDomain, StringComparison.InvariantCultureIgnoreCase)))
                {
                    _logger.ReportDebug($"Remove licensed feature {licensedFeatureInDomain}");
                    deactivatedFeatures.Add(licensedFeatureInDomain);
                    // Removes are only queued here. The single Flush after the loop writes them
                    // all.
                    domainWriter.RemoveValue("*-*", licensedFeatureInDomain);
                }
            }

            domainWriter.Flush();
            return deactivatedFeatures;
        }

        /// <summary>
        /// Collects the keys of items named "Licensed" whose value is true, from every entry under
        /// Common.FeatureConfiguration. If that key is absent, the result is an empty list.
        /// </summary>
        private static IEnumerable<string> GetLicensedFeaturesFromDomain(IConfigurationReader reader)
        {
            var licensedFeaturesInDomain = new List<string>();
            if (!reader.ContainsKey("Common.FeatureConfiguration"))
            {
                return licensedFeaturesInDomain;
            }

            foreach (var featureItem in reader["Common.FeatureConfiguration"])
            {
                var features = featureItem.Items.Where(
                    item => item.Name.Equals("Licensed", StringComparison.InvariantCultureIgnoreCase) &&
                            item.GetBool())
                            .Select(i => i.Key);

                licensedFeaturesInDomain.AddRange(features);
            }

            return licensedFeaturesInDomain;
        }

        /// <summary>
        /// Takes the raw section lines whose text ends in ".Licensed", ignoring case, from all
        /// feature sections. The lines are not parsed, so only a line that is nothing but the key
        /// matches.
        /// </summary>
        private static IEnumerable<string> GetLicensedFeaturesFromLicense(ILicenseFile license)
        {
            var licensedFeaturesInLicense = new List<string>();

            foreach (var section in FeatureSections(license))
            {
                var licensedFeatures = license
                    .GetSectionLines(section)
                    .Where(l => l.EndsWith(".Licensed", StringComparison.InvariantCultureIgnoreCase));

                licensedFeaturesInLicense.AddRange(licensedFeatures);
            }

            return licensedFeaturesInLicense.Distinct();
        }

        /// <summary>
        /// Shares ActivateFeatures and UpdateLicenseInformation with the other overloads but limits
        /// activation to one product section. For product "ABC" the section read is "ABC_FEATURES".
        /// </summary>
        public ActivationResult ActivateLicense(
            IConfigurationReader reader,
            IConfigurationWriter domainWriter,
            ILicenseFile license,
            string product)
        {
            var result = ActivateFeatures(reader, domainWriter, license, product + "_FEATURES");
            UpdateLicenseInformation(reader, domainWriter, license);
            return result;
        }

        /// <summary>
        /// Writes each feature of one section whose key is missing from the domain or whose value
        /// differs, then flushes. If the flush fails, it tries to create the missing definitions
        /// and writes those features again. Every parsed key goes into LicensedFeatures whether or
        /// not it was written.
        /// </summary>
        private ActivationResult ActivateFeatures(
            IConfigurationReader reader,
            IConfigurationWriter domainWriter,
            ILicenseFile license,
            string featureSection)
        {
            var result = new ActivationResult();
            var featureSectionLinesToActivate = ParseFeatureLines(license.GetSectionLines(featureSection));
            var activatedPairs = new List<string>();

            foreach (var section in featureSectionLinesToActivate)
            {
                result.LicensedFeatures.Add(section.Key);
                // A key the domain lacks, or one AreEqual finds different, is written. Keys that
                // already match are left alone and are not reported as activated.
                if (!reader.ContainsKey(section.Key) || !AreEqual(reader[section.Key], section.Value))
                {
                    domainWriter.AddValue("*-*", State.Current, section.Key, section.Value);
                    activatedPairs.Add(section.Key);
                    _logger.ReportNotice("Activating feature " + section.Key);
                }
            }

            try
            {
                domainWriter.Flush();
                // Only reached when the flush succeeded, so every queued key counts as activated.
                result.ActivatedFeatures.AddRange(activatedPairs);
            }
            catch
            {
                // Filter out successful result, and get failed result
                result.MissingFeatures = domainWriter.ChangeSet.RawList.Where(item => item.Result != ItemResult.Success).Select(sli => sli.Item.Key).ToList();
                // The keys that flushed successfully still count as activated. For example, with
                // queued keys A, B, C and a failure on B, A and C are activated and B is missing.
                result.ActivatedFeatures.AddRange(activatedPairs.Except(result.MissingFeatures));
                // A failed flush with no failed item in the change set is not a missing-definition
                // case, so the exception is rethrown.
                if (result.MissingFeatures.Count > 0)
                {
                    // Holds the keys whose system values were created, either at once or after
                    // meta keys were derived.
                    List<string> missingFeaturesInLicense = new List<string>(
                        AddSystemValuesForMissingFeatures(result));
                    if (missingFeaturesInLicense.Count > 0)
                    {
                        foreach (string f in missingFeaturesInLicense)
                        {
                            // Each such key is written as "True" in the domain, whatever value the
                            // licence line gave. It is added to ActivatedFeatures only once.
                            domainWriter.AddValue("*-*", State.Current, f, "True");
                            if (result.ActivatedFeatures.Contains(f) == false)
                            {
                                result.ActivatedFeatures.Add(f);
                            }
                            _logger.ReportNotice("Adding system value and Activating feature " + f);
                        }
                        // A failure of this second flush is not caught and ends the activation.
                        domainWriter.Flush();
                    }
                }
                else
                {
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the licence values and then the UnitedLink guid. If either throws a
        /// CommonException, the licence meta keys are imported into the system domain and both
        /// steps run once more. A second failure propagates.
        /// </summary>
        private void UpdateLicenseInformation(
            IConfigurationReader reader,
            IConfigurationWriter domainWriter,
            ILicenseFile license
            )
        {
            try
            {
                AddLicenseValues(domainWriter, license, reader);
                AddEduValues(reader, domainWriter, license);
            }
            catch (CommonException)
            {
                // The license meta keys may be missing; create them and try again.
                AddLicenseMetaKeys();
                AddLicenseValues(domainWriter, license, reader);
                AddEduValues(reader, domainWriter, license);
            }
        }

        /// <summary>
        /// Adds UnitedLink values.
        /// </summary>
        /// <param name="reader">Configuration reader.</param>
        /// <param name="domainWriter">Configuration writer.</param>
        /// <param name="license">The license to read from.</param>
        private void AddEduValues(
            IConfigurationReader reader,
            IConfigurationWriter domainWriter,
            ILicenseFile license)
        {
            // Writes the licence customer guid only when the domain defines the key and its value
            // is empty. When nothing is written, nothing is flushed.
            if (!reader.ContainsKey(UnitedLinkCustomerGuidMetaKey))
            {
                return;
            }

            if (!reader.ReadString(UnitedLinkCustomerGuidMetaKey).IsNullOrEmpty())
            {
                return;
            }

            // Uses State.Initial, where every other domain value in this class uses State.Current.
            domainWriter.AddValue(
                "*-*",
                State.Initial,
                UnitedLinkCustomerGuidMetaKey,
                license.CustomerGuid);

            domainWriter.Flush();
        }
        
        /// <summary>
        /// LicenseNameMetaKey receives license.CustomerName, and CustomerNameMetaKey receives the
        /// name worked out by GetCustomerName. The activation time is the local time in round-trip
        /// "o" format.
        /// </summary>
        private void AddLicenseValues(IConfigurationWriter domainWriter, ILicenseFile license,
            IConfigurationReader reader)
        {
            domainWriter.AddValue("*-*", State.Current, LicenseKeyMetaKey, license.LicenseKey);
            domainWriter.AddValue("*-*", State.Current, LicenseNameMetaKey, license.CustomerName);
            domainWriter.AddValue("*-*", State.Current, LicenseActivationMetaKey,
                DateTime.Now.ToString("o"));
            domainWriter.AddValue("*-*", State.Current, CustomerNameMetaKey, GetCustomerName(license));

            // A non-empty customer guid already in the domain is kept. The licence guid is written
            // only when the key is absent or its value is empty.
            if (reader.ContainsKey(CustomerGuidMetaKey))
            {
                if (reader.ReadString(CustomerGuidMetaKey).IsNullOrEmpty())
                {
                    domainWriter.AddValue("*-*", State.Current, CustomerGuidMetaKey, license.CustomerGuid);
                }

            }
            else
            {
                domainWriter.AddValue("*-*", State.Current, CustomerGuidMetaKey, license.CustomerGuid);
            }

            // The domain values are flushed before the system mapping is written. If the system
            // flush fails, the domain values are already saved.
            domainWriter.Flush();

            _systemWriter.AddValue("*-*", State.Current, LicensesKey + "." + license.LicenseKey, DomainId);
            _systemWriter.Flush();
        }

        /// <summary>
        /// Uses the trimmed "Kortnamn" value when it is non-empty and contains no "9". Otherwise it
        /// uses the trimmed "Namn" value. Both are read from section "KUND", with "" as the
        /// default.
        /// </summary>
        private static string GetCustomerName(ILicenseFile license)
        {
            string licenseName = license.Read("KUND", "Namn", "").Trim();
            string shortLicenseName = license.Read("KUND", "Kortnamn", "").Trim();
            string cname =
                ((shortLicenseName.Length > 0) && !shortLicenseName.Contains("9")) ? shortLicenseName : licenseName;
            return StringUtil.RemoveDiacriticsAndSpecialCharacters(cname);
        }


        /// <summary>
        /// Imports command lines into the system domain. They define meta keys for the licence
        /// constants and for Common.Licenses.*, and add hidden empty system values for four of
        /// them.
        /// </summary>
        static void AddLicenseMetaKeys()
        {
            StringReader reader = new StringReader(
                "AddMetaKey|Common.Domain.LicenseKey|String|Internal|Global\r\n" +
                "                  AddMetaKey|Common.Domain.LicenseName|String|Internal|Global\r\n" +
                "                  AddMetaKey|Common.Domain.LicenseActivation|String|Internal|Global\r\n" +
                "                  AddMetaKey|Common.Domain.CustomerName|String|Internal|Global|Domain\r\n" +
                "                  AddMetaKey|Common.Domain.CustomerGuid|String|Internal|Global\r\n" +
                "                  AddMetaKey|Common.Licenses.*|String|Internal|Global|System\r\n" +
                "                  AddSystemValue|Hidden|*-*|Common.Domain.LicenseKey|\r\n" +
                "                  AddSystemValue|Hidden|*-*|Common.Domain.LicenseName|\r\n" +
                "                  AddSystemValue|Hidden|*-*|Common.Domain.LicenseActivation|\r\n" +
                "                  AddSystemValue|Hidden|*-*|Common.Domain.CustomerGuid|"
                );

            string domainId = ConfigurationManager.SystemDomain.DomainId;

            var cp = new PRIVITIA.Welfare.Common.Meta.CommandProcessor(new PRIVITIA.Welfare.Common.ExecutionContext());
            cp.Import(domainId, reader, true);
        }

        /// <summary>
        /// Compares a domain item with a licence value as text. Bool is compared with case ignored,
        /// so stored true matches "TRUE". String must match exactly, and Int is compared in its
        /// default ToString form, so "007" never equals 7. Any other type counts as equal, so such
        /// a key is never rewritten when already present.
        /// </summary>
        private bool AreEqual(IConfigurationItem item, string value)
        {
            switch (item.Type)
            {
                case ConfigurationValueType.Bool:
                    return item.GetBool().ToString().ToLower() == value.ToLower();
                case ConfigurationValueType.String:
                    return item.GetString() == value;
                case ConfigurationValueType.Int:
                    return item.GetInt().ToString() == value;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Gives each missing key a system value of "False" and returns the keys now defined. On
        /// full success MissingFeatures is emptied. On failure, the keys that did succeed are
        /// returned together with those handled by AddMetaKeysForMissingFeatures.
        /// </summary>
        private IEnumerable<string> AddSystemValuesForMissingFeatures(
            ActivationResult result)
        {
            List<string> missingFeaturesInLicense = new List<string>();
            foreach (string f in result.MissingFeatures)
            {
                _systemWriter.AddValue("*-*", State.Current, f, "False");
            }

            try
            {
                _systemWriter.Flush();
                missingFeaturesInLicense = new List<string>(result.MissingFeatures);
                result.MissingFeatures.Clear();
            }
            catch (CommonException cex)
            {
                // When the inner exception holds the writer result, MissingFeatures is narrowed to
                // the items that failed. Otherwise every original key stays missing and goes on to
                // meta key derivation.
                if (cex.InnerException is ConfigurationWriterException cwexc)
                {
                    result.MissingFeatures = new List<string>(
                        cwexc.Result.RawList.Where(sli => sli.Result != ItemResult.Success).Select(sli => sli.Item.Key));
                    missingFeaturesInLicense = new List<string>(
                        cwexc.Result.RawList.Where(sli => sli.Result == ItemResult.Success).Select(sli => sli.Item.Key));
                }

                // AddMetaKeysForMissingFeatures empties MissingFeatures when it returns, and if it
                // throws, the exception leaves this method.
                missingFeaturesInLicense.AddRange(
                    AddMetaKeysForMissingFeatures(result));
                if (result.MissingFeatures.Count >0)
                {
                    _logger.ReportWarning("Failed to add system value for missing features: " + cex.Message, String.Join(", ", result.MissingFeatures));
                }
            }

            return missingFeaturesInLicense;
        }

        /// <summary>
        /// Saves meta keys derived from the missing keys, writes a "False" system value for each
        /// key, and flushes. It returns those keys and empties MissingFeatures, which
        /// ActivateFeatures depends on.
        /// </summary>
        private IEnumerable<string> AddMetaKeysForMissingFeatures(
            ActivationResult result)
        {
            var metaKeys = DeriveMetaKeys(result.MissingFeatures);
            _metaManager.SaveMetaKeyChangeSet(metaKeys);
            var ret = new List<string>();
            foreach (string f in result.MissingFeatures)
            {
                _systemWriter.AddValue("*-*", State.Current, f, "False");
                ret.Add(f);
            }
            _systemWriter.Flush();
            result.MissingFeatures.Clear();
            return ret;
        }

        /// <summary>
        /// Keys with a numeric segment become list definitions through DeriveListKey. Any other key
        /// becomes a plain Bool meta key in the System realm.
        /// </summary>
        private StateList<MetaKey> DeriveMetaKeys(IEnumerable<string> missingKeys)
        {
            var addedKeys = new StateList<MetaKey>();
            foreach (var keyString in missingKeys)
            {
                if (DeriveListKey(keyString, addedKeys) == false)
                {
                    // add a plain generic config key
                    addedKeys.Add(
                        new MetaKey { Key = keyString, Type = MetaConfigurationValueType.Bool, ValueRealm = ValueRealm.System, HasCulture = false, Binding = MetaBindingType.Untyped, Digest = "0" });
                }
            }

            return addedKeys;
        }

        // treat every number in the key path as a list index
        // always add lists as user values - separate products could add features in different sections
        private bool DeriveListKey(string keyString, StateList<MetaKey> addedKeys)
        {
            // Example: "A.1.B.2" first adds list key "A" and turns the segment into "n". It then
            // adds list key "A.n.B", built from the already changed parts, and finally the Bool
            // key "A.n.B.n".
            var parts = keyString.Split('.');
            int i = 0;
            bool foundList = false;
            foreach (var part in parts)
            {
                int n;
                if (int.TryParse(part, out n))
                {
                    string listKey = String.Join(".", parts.Take(i));
                    foundList = true;
                    // Several missing keys under the same list share one list definition, because
                    // a key already in addedKeys is not added again.
                    if (addedKeys.FirstOrDefault(mk => mk.Key == listKey) == null)
                    {
                        addedKeys.Add(
                            new MetaKey
                            { Key = listKey, Type = MetaConfigurationValueType.List, HasCulture = false, Binding = MetaBindingType.Untyped, ValueRealm = ValueRealm.User, Digest = "0" });
                    }

                    // and replace the numeric part with 'n'
                    parts[i] = "n";
                }

                i++;
            }

            // With no numeric segment the key is left for DeriveMetaKeys to add as a plain key.
            if (!foundList)
            {
                return false;
            }

            string correctedKey = String.Join(".", parts);
            if (addedKeys.FirstOrDefault(mk => mk.Key == correctedKey) == null)
            {
                addedKeys.Add(
                    new MetaKey
                    { Key = correctedKey, Type = MetaConfigurationValueType.Bool, ValueRealm = ValueRealm.System, HasCulture = false, Binding = MetaBindingType.Untyped, Digest = "0" });
            }

            return true;
        }


        /// <summary>
        /// Matches section names that end in "_FEATURES". Both activation and the licensed-feature
        /// scan use this set.
        /// </summary>
        private static IEnumerable<string> FeatureSections(ILicenseFile license)
        {
            return license.Sections.Where(s => (s.EndsWith("_FEATURES")));
        }

        /// <summary>
        /// Considers only lines whose value is "true", ignoring case. A line without "=" counts as
        /// true by default.
        /// </summary>
        private IEnumerable<string> FeaturesNotActivatedForSection(
            IConfigurationReader reader,
            ILicenseFile license,
            string featureSection)
        {
            var featuresNotActivated = new List<string>();
            var lics = ParseFeatureLines(license.GetSectionLines(featureSection));
            var setItems = lics.Where(v => (v.Value.ToLower() == "true"));
            foreach (var kvp in setItems)
            {
                try
                {
                    if ((!reader.ContainsKey(kvp.Key)) || !reader.ReadBool(kvp.Key))
                    {
                        featuresNotActivated.Add(kvp.Key);
                    }
                }
                catch (Exception ex)
                {
                    // A read failure is rethrown as a plain Exception whose message adds the key
                    // being read.
                    throw new Exception(ex.Message + ", Feature(MetaKey): " + kvp.Key);
                }
            }

            return featuresNotActivated;
        }

        /// <summary>
        /// Turns each line into a key and a value. "Foo" gives key "Common.Features.Foo" with
        /// "True"; "X.Y" gives "X.Y" with "True"; "X.Y = False" gives "X.Y" with "False".
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> ParseFeatureLines(IEnumerable<string> featureLines)
        {
            var features = new List<KeyValuePair<string, string>>();
            foreach (var part in featureLines)
            {
                string key;
                // features are per default enabled
                string value = "True";
                if (part.Contains("="))
                {
                    var parts = part.Split('=');
                    // Only the first two pieces of the split are used. A line with nothing before
                    // or after "=" throws ConfigurationException.
                    if (string.IsNullOrEmpty(parts[0]))
                    {
                        throw new ConfigurationException("Meta key is empty in feature declaration: '" + part + "'");
                    }

                    if (string.IsNullOrEmpty(parts[1]))
                    {
                        throw new ConfigurationException("Value is empty in feature declaration: '" + part + "'");
                    }

                    key = parts[0].Trim();
                    value = parts[1].Trim();
                }
                else if (part.Contains("."))
                {
                    key = part.Trim();
                }
                else
                {
                    key = "Common.Features." + part;
                    key = key.Trim();
                }

                features.Add(new KeyValuePair<string, string>(key, value));
            }

            return features;
        }

        /// <summary>
        /// Collects the outcome of activation. LicensedFeatures holds every parsed key,
        /// ActivatedFeatures the keys written, and MissingFeatures the keys still without a
        /// definition after activation.
        /// </summary>
        public class ActivationResult
        {
            /// <summary>
            /// Appends each list of the sub-result to the list of the same name, keeping
            /// duplicates. The dictionary, Success and JobId are not merged.
            /// </summary>
            internal void Concat(ActivationResult subResult)
            {
                ActivatedFeatures.AddRange(subResult.ActivatedFeatures);
                DeactivatedFeatures.AddRange(subResult.DeactivatedFeatures);
                MissingFeatures.AddRange(subResult.MissingFeatures);
                LicensedFeatures.AddRange(subResult.LicensedFeatures);
            }

            public List<string> ActivatedFeatures = new List<string>();
            public List<string> DeactivatedFeatures = new List<string>();
            public List<string> MissingFeatures = new List<string>();
            public List<string> LicensedFeatures = new List<string>();

            public Dictionary<string, FeatureResult> FeaturesActivatedInWsGateway =
                new Dictionary<string, FeatureResult>();

            public bool Success = true;

            public string JobId { get; set; }
        }
    }
}

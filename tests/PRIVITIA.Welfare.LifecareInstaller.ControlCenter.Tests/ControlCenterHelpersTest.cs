/*
 * Four independent checks of control center helpers. They cover phone number prefixing, merging
 * feature results, a log that writes to two targets of which the UI list shows Information but not
 * Debug, and the loading of the embedded syntax highlighting definitions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Tests
{
    [TestClass]
    public class ControlCenterHelpersTest
    {
        [TestMethod]
        public void PhoneNumber_NationalNumberGetsCountryPrefix_InternationalKept()
        {
            // A national number loses its leading 0 and gets +46. A 00 prefix becomes +, and a +
            // number is kept whatever prefix is given. With an unknown country code the number
            // comes back as it is.
            Assert.AreEqual("+46701234567", PhoneNumberUtil.GetPhoneNumberWithCountryPrefix(PhoneNumberUtil.GetCountryPrefix("se"), "0701234567"));
            Assert.AreEqual("+4791234567", PhoneNumberUtil.GetPhoneNumberWithCountryPrefix("46", "004791234567"));
            Assert.AreEqual("+4791234567", PhoneNumberUtil.GetPhoneNumberWithCountryPrefix("46", "+4791234567"));
            Assert.AreEqual("0701234567", PhoneNumberUtil.GetPhoneNumberWithCountryPrefix(PhoneNumberUtil.GetCountryPrefix("xx"), "0701234567"));
        }

        [TestMethod]
        public void FeatureResultMerge_SucceedsOnlyIfBothDid_AndKeepsMessagesInOrder()
        {
            var result = new FeatureResult { Success = true };
            result.Messages.Add(new FeatureMessage { Message = "values" });
            var other = new FeatureResult { Success = false };
            other.Messages.Add(new FeatureMessage { Message = "activation" });

            // Success stays true only if both results succeeded, and other's messages are appended
            // after result's own.
            result.Merge(other);

            Assert.IsFalse(result.Success);
            CollectionAssert.AreEqual(new[] { "values", "activation" }, result.Messages.Select(m => m.Message).ToArray());
        }

        [TestMethod]
        public void DuplexLog_WritesBoth_UiLogShowsInformationButNotDebug()
        {
            var lines = new List<string>();
            var uiLog = new InstallerUiLog(lines);
            // NullLog is the first target, so only the UI list is observed.
            var log = new DuplexLog(new NullLog(), uiLog);

            log.TraceMsg(LogEventType.Information, "Installing {0}", "KIR");
            log.TraceMsg(LogEventType.Debug, "detail");

            // The arguments are formatted into the message before it reaches the list, and the
            // Debug entry never appears.
            CollectionAssert.AreEqual(new[] { "Installing KIR" }, lines);
            Assert.AreEqual(1, uiLog.GetMessageList().Count);
        }

        [TestMethod]
        public void EmbeddedHighlightingDefinitions_LoadWithTheirRules()
        {
            var assembly = typeof(FileHelper).Assembly;
            foreach (var name in new[] { "MetaScript", "Csv" })
            {
                // The resource name is the namespace, Resources, the name and
                // "SyntaxHighlighting.xshd". A wrong name gives a null stream, which makes the
                // reader fail.
                using (var stream = assembly.GetManifestResourceStream("PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Resources." + name + "SyntaxHighlighting.xshd"))
                using (var reader = new XmlTextReader(stream))
                {
                    var definition = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                    Assert.AreEqual(name, definition.Name);
                    Assert.IsTrue(definition.Rules.Count > 0);
                    // Each rule's key must name a color defined in the same definition.
                    Assert.IsTrue(definition.Rules.All(r => definition.Colors.ContainsKey(r.Key)));
                }
            }
            // The built-in XML definition must still resolve from the shared HighlightingManager.
            Assert.AreEqual("XML", HighlightingManager.Instance.GetDefinition("XML").Name);
        }
    }
}

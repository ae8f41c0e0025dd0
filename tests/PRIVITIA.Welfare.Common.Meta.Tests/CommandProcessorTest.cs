/*
 * Feeds meta scripts to CommandProcessor and checks the change sets Parse builds from them: meta
 * keys, values for the current domain, system values, and values for a domain named by SetDomain.
 * The processor is built with null in every test. Import is checked only for refusing a
 * system-domain script that mixes verbs. The export test writes parsed keys to a file with
 * ExportFile and parses them back, comparing the two results.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;

namespace PRIVITIA.Welfare.Common.Meta.Tests
{
    /// <summary>
    /// CommandProcessor.Parse turns a meta script into the change sets its verbs name, without calling
    /// the meta service; Import refuses a script for the system domain that mixes the old and new
    /// AddValue verbs.
    /// </summary>
    [TestClass]
    public class CommandProcessorTest
    {
        /// <summary>
        /// Each line is a verb followed by pipe-separated fields. A line without a verb, such as
        /// "second line", continues the value above it, and the // line is accepted without error.
        /// The AddMetaKey for Common.Test.Name appears twice, and Parse is expected to keep it
        /// once.
        /// </summary>
        const string Script = @"// meta keys
AddMetaKey|Common.Test.Name|String|Internal|Global
AddMetaKey|Common.Test.Servers|List|Trusted|Local
AddMetaKey|Common.Test.Name|String|Internal|Global
AddValue|*|Common.Test.Name|Welfare
AddValue|Open|en-GB|Common.Test.Title|first line
second line
RemoveValue|*-*|Common.Test.Old
AddSystemValue|*|Common.System.Name|Sys
SetDomain|D2
AddDomainValue|*|Common.Test.Name|Other
SetDomainValueState|Locked|*|Common.Test.Name
RemoveDomainValue|*|Common.Test.Old";

        static CommandProcessor.ImportResult Parse(CommandProcessor processor, string script)
        {
            // Every script is parsed for domain D1, and value verbs placed before any SetDomain
            // fill DomainValueChangeSet for that domain.
            return processor.Parse("D1", new StringReader(script));
        }

        [TestMethod]
        public void ParseBuildsTheChangeSetsTheScriptNames()
        {
            CommandProcessor.ImportResult result = Parse(new CommandProcessor(null), Script);

            // the repeated AddMetaKey line is read once
            MetaKey[] keys = result.MetaChangeSet.ToArray();
            Assert.AreEqual(2, keys.Length);
            Assert.AreEqual("Common.Test.Name", keys[0].Key);
            Assert.AreEqual(ConfigurationValueType.String, keys[0].Type);
            Assert.IsFalse(keys[0].HasCulture);
            // The key declared with Internal|Global is expected to have no culture and to belong
            // to both the domain and system realms. The key declared with Trusted|Local has a
            // culture and belongs to the system realm only.
            Assert.AreEqual(ValueRealm.Domain | ValueRealm.System, keys[0].ValueRealm);
            Assert.AreEqual(ConfigurationValueType.List, keys[1].Type);
            Assert.IsTrue(keys[1].HasCulture);
            Assert.AreEqual(ValueRealm.System, keys[1].ValueRealm);

            StateListItem<ConfigurationValue>[] values = result.DomainValueChangeSet.RawList.ToArray();
            Assert.AreEqual(3, values.Length);
            // A bare * culture is expected to come back as *-*. The second value carries its Open
            // state ahead of the culture, and its continuation line is joined to it with a single
            // space.
            Assert.AreEqual("*-*", values[0].Item.Culture);
            Assert.AreEqual("Welfare", values[0].Item.Value);
            Assert.AreEqual("en-GB", values[1].Item.Culture);
            Assert.AreEqual("Common.Test.Title", values[1].Item.Key);
            Assert.AreEqual("first line second line", values[1].Item.Value);
            Assert.AreEqual("Open", values[1].Item.State.ToString());
            Assert.AreEqual(ItemState.New, values[1].State);
            Assert.AreEqual("Common.Test.Old", values[2].Item.Key);
            Assert.AreEqual(ItemState.Deleted, values[2].State);

            // System values land in their own set. For D2, SetDomainValueState supplies no value,
            // so the projection below falls back to the item's state and gives
            // Common.Test.Name:Locked, while deleted items print as Deleted.
            Assert.AreEqual("Common.System.Name", result.SystemValueChangeSet.Single().Key);
            // the domain value verbs after SetDomain change that domain
            CollectionAssert.AreEqual(new[] { "Common.Test.Name:Other", "Common.Test.Name:Locked", "Common.Test.Old:Deleted" },
                result.CurrentDomainResults["D2"].ValueChangeSet.RawList.Select(i => i.Item.Key + ":" + (i.State == ItemState.Deleted ? "Deleted" : i.Item.Value ?? i.Item.State.ToString())).ToArray());
            // Because the script uses the new value verbs, UseOfNewValuesVerbs is set. The single
            // operation result reports success and names the SetDomain verb.
            Assert.IsTrue(result.UseOfNewValuesVerbs);
            Assert.AreEqual(MetaServiceResultCode.Success, result.OperationResult.Single().Code);
            StringAssert.Contains(result.OperationResult.Single().Text, "Verb: SetDomain");
        }

        [TestMethod]
        public void ParametersAreReplacedInValues()
        {
            CommandProcessor processor = new CommandProcessor(null);
            processor.AddParameter("[Host]", "srv1");

            CommandProcessor.ImportResult result = Parse(processor, "AddValue|*|Common.Url|http://[Host]/x");

            Assert.AreEqual("http://srv1/x", result.DomainValueChangeSet.Single().Value);
            Assert.ThrowsExactly<InvalidKeyException>(() => processor.AddParameter("Host", "srv2"));
        }

        [TestMethod]
        public void AnUnknownVerbIsRefused()
        {
            // AddValu is one letter short, so the verb is unknown and Parse throws
            // ArgumentException.
            Assert.ThrowsExactly<ArgumentException>(() => Parse(new CommandProcessor(null), "AddValu|*|Common.A|1"));
        }

        [TestMethod]
        public void ImportToTheSystemDomainRefusesOldAndNewValueVerbsMixed()
        {
            CommandProcessor processor = new CommandProcessor(null);

            // AddValue is an old verb and RemoveSystemValue a new one, so Import to the system
            // domain rejects the script with this exact message.
            ApplicationException ex = Assert.ThrowsExactly<ApplicationException>(() =>
                processor.Import(ConfigurationManager.SystemDomain.DomainId, new StringReader("AddValue|*|Common.A|1\r\nRemoveSystemValue|*|Common.B"), true));
            Assert.AreEqual("Cannot mix old and new AddValue verbs", ex.Message);
        }

        [TestMethod]
        public void ExportedMetaKeysParseBackToTheSameKeys()
        {
            string file = Path.GetTempFileName();
            try
            {
                CommandProcessor.ImportResult parsed = Parse(new CommandProcessor(null), Script);
                MetaServiceResult written = new ExportFile(file).WriteMetaStateList(parsed.MetaChangeSet);
                Assert.AreEqual(MetaServiceResultCode.Success, written.Code);

                CommandProcessor.ImportResult again;
                // The export is read back with Encoding.Default, the system ANSI code page.
                using (StreamReader reader = new StreamReader(file, System.Text.Encoding.Default))
                    again = new CommandProcessor(null).Parse("D1", reader);

                // Each key is flattened to its key, type, binding, culture flag and realm, and the
                // two lists must match in order. Any key lost, changed or reordered by the export
                // fails the test.
                CollectionAssert.AreEqual(
                    parsed.MetaChangeSet.Select(k => k.Key + k.Type + k.Binding + k.HasCulture + k.ValueRealm).ToArray(),
                    again.MetaChangeSet.Select(k => k.Key + k.Type + k.Binding + k.HasCulture + k.ValueRealm).ToArray());
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}

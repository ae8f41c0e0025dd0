/*
 * Round-trips an installation parameters file through InstallationParametersXml. Each test writes
 * XML to a unique folder or file under the temp path, loads it by file Uri, checks the lookups,
 * and deletes what it wrote in a finally block, so a failed assertion leaves nothing behind. The
 * first test also saves its edits to a new subfolder and loads that copy, so the assertions after
 * the save check what was persisted rather than the object in memory.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Tests
{
    [TestClass]
    public class InstallationParametersXmlTest
    {
        /// <summary>
        /// A global MetaService value, a "*" domain holding one system, and domain ALFA with its
        /// own Culture, an enabled ifo system and a kir system with enabled="false". BETA is
        /// disabled as a whole. The round-trip test expects DomainNames to give only ALFA, so
        /// neither "*" nor the disabled BETA counts as a domain name.
        /// </summary>
        private const string Xml =
            "<parameters>" +
            "<parameter key=\"MetaService\" value=\"https://meta.local/\" />" +
            "<domains>" +
            "<domain name=\"*\"><system name=\"velletec\"><parameter key=\"DatabaseConnect\" value=\"sql01\" /></system></domain>" +
            "<domain name=\"ALFA\"><parameter key=\"Culture\" value=\"sv-SE\" /><system name=\"ifo\" /><system name=\"kir\" enabled=\"false\" /></domain>" +
            "<domain name=\"BETA\" enabled=\"false\" />" +
            "</domains>" +
            "</parameters>";

        [TestMethod]
        public void ReadsTheFileAndWritesItBack()
        {
            // A new Guid for each run keeps repeated or parallel runs from sharing a folder;
            // format "N" gives 32 hex digits without dashes.
            var dir = Path.Combine(Path.GetTempPath(), "params-" + Guid.NewGuid().ToString("N"));
            var path = Path.Combine(dir, "installationparameters.xml");
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, Xml);
            try
            {
                var parameters = new InstallationParametersXml(new Uri(path));

                Assert.AreEqual("https://meta.local/", parameters.GetValue("MetaService"));
                // The second argument is what GetValue returns when the key is absent.
                Assert.AreEqual("fallback", parameters.GetValue("Missing", "fallback"));
                CollectionAssert.AreEqual(new[] { "ALFA" }, parameters.DomainNames.ToArray());
                Assert.AreEqual("sv-SE", parameters.GetDomainValue("ALFA", "Culture"));
                Assert.AreEqual("sv-SE", parameters.GetWithGlobalFallback("ALFA", "Culture"));
                Assert.AreEqual("https://meta.local/", parameters.GetWithGlobalFallback("ALFA", "MetaService"), "a value the domain lacks comes from the global ones");
                Assert.IsTrue(parameters.IsEnabledDomain("ALFA", SubSystem.IFO));
                Assert.IsTrue(parameters.IsEnabledDomain("ALFA", SubSystem.Ifo), "a name in another case is the same subsystem");
                Assert.IsFalse(parameters.IsEnabledDomain("ALFA", SubSystem.KIR), "disabled system");
                // VOO is not declared under ALFA at all, so it reads as not enabled. After
                // AddDomainValue and the save below, the same question on the reread copy answers
                // true.
                Assert.IsFalse(parameters.IsEnabledDomain("ALFA", SubSystem.VOO));

                parameters.AddValue("MetaService", "https://meta2.local/");
                parameters.AddDomainValue("ALFA", SubSystem.VOO, "Database", "VOODB");
                // The out subfolder does not exist yet, so the test only passes if Save creates
                // the missing directory.
                var copy = Path.Combine(dir, "out", "installationparameters.xml");
                parameters.Save(copy);

                var reread = new InstallationParametersXml(new Uri(copy));
                Assert.AreEqual("https://meta2.local/", reread.GetValue("MetaService"));
                Assert.AreEqual(1, reread.GetValues().Count(kv => kv.Key == "MetaService"), "a value is replaced, not added twice");
                Assert.AreEqual("VOODB", reread.GetDomainValue("ALFA", SubSystem.VOO, "Database"));
                Assert.IsTrue(reread.IsEnabledDomain("ALFA", SubSystem.VOO));
            }
            finally
            {
                // The recursive delete also removes the saved copy under out.
                Directory.Delete(dir, true);
            }
        }

        [TestMethod]
        public void APublicAddressThatIsAPlainHostNameIsReturnedAsItIs()
        {
            var dir = Path.Combine(Path.GetTempPath(), "params-" + Guid.NewGuid().ToString("N"));
            var path = Path.Combine(dir, "installationparameters.xml");
            Directory.CreateDirectory(dir);
            // A value with no scheme such as "web01" is expected back unchanged.
            File.WriteAllText(path, "<parameters><environment><system name=\"web\"><publicaddress key=\"WeServicesBase\" value=\"web01\" /></system></environment></parameters>");
            try
            {
                Assert.AreEqual("web01", new InstallationParametersXml(new Uri(path)).GetPublicAddress("WeServicesBase"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [TestMethod]
        public void AFileThatCannotBeReadIsReported()
        {
            // No Guid here: the folder is expected never to exist, so loading fails and there is
            // nothing to clean up.
            var missing = Path.Combine(Path.GetTempPath(), "params-missing", "installationparameters.xml");
            // ThrowsExactly accepts only the base Exception type, not a subclass such as
            // FileNotFoundException, so the constructor must wrap the load failure in a plain
            // Exception.
            var exception = Assert.ThrowsExactly<Exception>(() => new InstallationParametersXml(new Uri(missing)));
            StringAssert.StartsWith(exception.Message, "Couldn't load parameters from");
        }

        [TestMethod]
        public void PublicAddressThatLeadsBackToItselfIsLeftUnresolved()
        {
            var path = Path.Combine(Path.GetTempPath(), "params-" + Guid.NewGuid().ToString("N") + ".xml");
            // Address a names b as its host and b names a, so resolving either leads back to the
            // other. GetPublicAddress must stop rather than loop, and the result still starting
            // with the scheme shows that it was left unresolved.
            File.WriteAllText(path, "<parameters><environment><system name=\"velletec\">" +
                "<publicaddress key=\"a\" value=\"mak://b/x\" /><publicaddress key=\"b\" value=\"mak://a/y\" /></system></environment></parameters>");
            try
            {
                StringAssert.StartsWith(new InstallationParametersXml(new Uri(path)).GetPublicAddress("a"), "mak://");
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}

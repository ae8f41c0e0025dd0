/*
 * Tests InstallationParametersMeta through a subclass that skips schema import, using a mocked
 * configuration manager whose SYSTEM domain writer records calls. Host and role values are
 * buffered until Save, which writes them under LifecareInstaller.Configuration keys and flushes
 * once. Customer values must be listed under the same key they were stored with. Combined roles
 * and unknown tss domains are refused.
 */
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Tests
{
    [TestClass]
    public class InstallationParametersMetaTest
    {
        private class Parameters : InstallationParametersMeta
        {
            /// <summary>
            /// Passes null as the first base argument and an empty domain manager mock;
            /// ImportMetaSchema does nothing, so construction needs no schema.
            /// </summary>
            public Parameters(IConfigurationManager manager) : base(null, manager, new Mock<IDomainManager>().Object) { }
            protected override void ImportMetaSchema() { }
        }

        private readonly Mock<IConfigurationWriter> _writer = new Mock<IConfigurationWriter>();
        private readonly Mock<IConfigurationManager> _manager = new Mock<IConfigurationManager>();

        [TestInitialize]
        public void Setup()
        {
            var system = new Mock<IConfigurationDomain>();
            system.Setup(d => d.DomainId).Returns("SYSTEM");
            _manager.Setup(m => m.SystemDomain).Returns(system.Object);
            _manager.Setup(m => m.GetWriter("SYSTEM")).Returns(_writer.Object);
            // No domains are listed, so EnableDomain finds no meta domain for any tss domain.
            _manager.Setup(m => m.ListDomains()).Returns(new IConfigurationDomain[0]);
        }

        [TestMethod]
        public void HostAndRoleValuesAreWrittenToTheSystemDomainOnSave()
        {
            var parameters = new Parameters(_manager.Object);
            parameters.AddHostValue("Web01", "Port", "443");
            parameters.AddRoleValue(ServerRole.WebServer, "Site", "Default Web Site");
            // No flush happens before Save.
            _writer.Verify(w => w.Flush(), Times.Never);

            parameters.Save(null);

            // Host keys use the lower-cased host name, for example Web01 becomes web01, with the
            // original spelling stored under .Name; every value is written with culture "*-*" and
            // State.Good.
            _writer.Verify(w => w.AddValue("*-*", State.Good, "LifecareInstaller.Configuration.Hosts.web01.Name", "Web01"));
            _writer.Verify(w => w.AddValue("*-*", State.Good, "LifecareInstaller.Configuration.Hosts.web01.Port", "443"));
            _writer.Verify(w => w.AddValue("*-*", State.Good, "LifecareInstaller.Configuration.Roles.WebServer.Site", "Default Web Site"));
            _writer.Verify(w => w.Flush(), Times.Once);
        }

        [TestMethod]
        public void CustomerValuesAreListedUnderTheNameTheyAreStoredWith()
        {
            string stored = null, listed = null;
            // Captures the key under which the customer's Database value is written.
            _writer.Setup(w => w.AddValue("*-*", State.Good, It.IsAny<string>(), "CUSTDB"))
                .Callback<string, State, string, string>((culture, state, key, value) => stored = key);
            var reader = new Mock<IConfigurationReader2>();
            // Captures the prefix that GetCustomerValues probes with ContainsKey; returning false
            // means no value is found there.
            reader.Setup(r => r.ContainsKey(It.IsAny<string>())).Callback<string>(key => listed = key).Returns(false);
            _manager.Setup(m => m.GetDomainReader("SYSTEM")).Returns(reader.Object);
            var parameters = new Parameters(_manager.Object);

            parameters.AddCustomerValue("Acme AB", "Database", "CUSTDB");
            parameters.GetCustomerValues("Acme AB");

            // The stored key must be the probed prefix plus .Database, whatever form the customer
            // name takes inside the key.
            Assert.AreEqual(listed + ".Database", stored);
        }

        [TestMethod]
        public void CombinedRolesAndUnknownDomainsAreRefused()
        {
            var parameters = new Parameters(_manager.Object);
            // A flags value that combines two roles is refused with a plain Exception.
            Assert.ThrowsExactly<Exception>(() => parameters.AddRoleValue(ServerRole.WebServer | ServerRole.CoreServer, "Site", "x"));
            Assert.AreEqual("no meta domain with tss domain ALFA configured",
                Assert.ThrowsExactly<Exception>(() => parameters.EnableDomain("ALFA", true)).Message);
        }
    }
}

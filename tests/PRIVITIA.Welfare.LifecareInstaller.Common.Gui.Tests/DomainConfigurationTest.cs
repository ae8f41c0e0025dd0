/*
 * Round-trips a domain's configuration through InstallationParametersXml. A new
 * DomainConfiguration writes its name, meta domain, license key, server instance, enabled
 * subsystems and shared population database into the parameters. A second instance marked
 * Configured then reads them back by domain name.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Tests
{
    [TestClass]
    public class DomainConfigurationTest
    {
        [TestMethod]
        public void NewDomain_WrittenToInstallationParameters_IsReadBackAsConfigured()
        {
            var parameters = new InstallationParametersXml();
            var created = new DomainConfiguration(null)
            {
                Name = "Kommun2",
                MetaDomainName = "kommun2-meta",
                LicenseKey = "KEY-123",
                ServerInstance = @"sql01\lifecare",
                SharePopulationDatabaseWithDomain = "Kommun1"
            };
            created.Population.Enabled = true;
            created.ElderlyCare.Enabled = true;

            created.FillInstallationParametersForDomain(parameters);

            // Marked Configured before the fill, matching a domain that already exists in the
            // parameters.
            var read = new DomainConfiguration(null) { DomainState = DomainState.Configured };
            read.FillFromInstallationParameters(parameters, "Kommun2", null);

            Assert.AreEqual("kommun2-meta", read.MetaDomainName);
            Assert.AreEqual("KEY-123", read.LicenseKey);
            // The server instance is checked in the parameters under DatabaseConnect, not on the
            // read object.
            Assert.AreEqual(@"sql01\lifecare", parameters.GetDomainValue("Kommun2", "DatabaseConnect"));
            // Enabling population on the new domain is expected to read back as enabled from core
            // as well.
            Assert.IsTrue(read.Population.Enabled && read.Population.EnabledFromCore);
            Assert.IsTrue(read.ElderlyCare.Enabled);
            Assert.IsFalse(read.FamilyCare.Enabled);
            Assert.IsFalse(read.InvoiceAndRemittance.Enabled, "elderly care alone brings no invoice and remittance unless chosen");
            Assert.AreEqual("Kommun1", read.SharePopulationDatabaseWithDomain);
            // Sharing the population database makes the KAR subsystem's DatabaseConnect for
            // Kommun2 resolve to Kommun1.
            Assert.AreEqual("Kommun1", parameters.GetDomainToReadFrom("Kommun2", SubSystem.KAR, "DatabaseConnect"));
        }
    }
}

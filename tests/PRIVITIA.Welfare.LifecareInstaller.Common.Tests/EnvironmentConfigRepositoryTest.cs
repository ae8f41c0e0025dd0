/*
 * Checks where EnvironmentConfigRepository gets certificate data. A site's thumbprint comes from
 * the IIS manager and a port's from the host parameter CertificateThumbprintForServices. The Https
 * or Http type is decided by the site name.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using WE.Deploy.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Tests
{
    [TestClass]
    public class EnvironmentConfigRepositoryTest
    {
        [TestMethod]
        public void SiteCertificateComesFromIisThenFromTheHostParameters()
        {
            var iis = new Mock<WE.Deploy.Actions.IIisManager>();
            iis.Setup(m => m.GetThumbprint("Secure")).Returns("AB12");
            var parameters = new Mock<IInstallationParameters>();
            parameters.Setup(p => p.GetHostValue(It.IsAny<string>(), "CertificateThumbprintForServices", It.IsAny<string>())).Returns("CD34");
            // The other constructor arguments are null, so these calls must work with only the
            // parameters and the IIS manager.
            var repository = new EnvironmentConfigRepository(null, parameters.Object, null, null, null, iis.Object);

            Assert.AreEqual("AB12", repository.GetSiteCertificateThumbprint("Secure", null));
            Assert.AreEqual(IisSiteType.Https, repository.GetSiteType("Services"));
            Assert.AreEqual(IisSiteType.Http, repository.GetSiteType("Default Web Site"));
            // The mocked host lookup answers for any host, so only the parameter name ties the
            // port's thumbprint to it.
            Assert.AreEqual("CD34", repository.GetPortCertificateThumbprint(443));
        }
    }
}

/*
 * Checks how IisApplication.InstalledInDesiredLocation compares the desired Location with the
 * comma-separated InstalledRoles text. Taken together, the cases show that the roles must match
 * exactly: a missing role makes the check fail, and so does a role beyond the ones desired. Each
 * test sets both properties in an object initializer and then only reads the computed property.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.UnitTests.Models
{
    [TestClass]
    public class IisApplicationTest
    {
        [TestMethod]
        public void GivenWebServerLocation_WhenInstalledWebServer_ThenInstalledInDesiredLocation()
        {
            // prepare

            var iisApplication = new IisApplication
            {
                Location = IisApplicationLocation.WebServer,
                InstalledRoles = "Web server",
            };

            // assert

            Assert.IsTrue(iisApplication.InstalledInDesiredLocation);
        }

        /// <summary>
        /// A single intranet role matches the IntranetServer location in the same way that a single
        /// web role matches WebServer.
        /// </summary>
        [TestMethod]
        public void GivenIntranetbServerLocation_WhenInstalledIntranetServer_ThenInstalledInDesiredLocation()
        {
            // prepare

            var iisApplication = new IisApplication
            {
                Location = IisApplicationLocation.IntranetServer,
                InstalledRoles = "Intranet server",
            };

            // assert

            Assert.IsTrue(iisApplication.InstalledInDesiredLocation);
        }

        /// <summary>
        /// Both is met by the two role names written with a comma and no space between them.
        /// </summary>
        [TestMethod]
        public void GivenWebAndIntranetServerLocation_WhenInstalledWebAndIntranetServer_ThenInstalledInDesiredLocation()
        {
            // prepare

            var iisApplication = new IisApplication
            {
                Location = IisApplicationLocation.Both,
                InstalledRoles = "Web server,Intranet server",
            };

            // assert

            Assert.IsTrue(iisApplication.InstalledInDesiredLocation);
        }

        /// <summary>
        /// Only one of the two roles is installed, so a target of Both is not met.
        /// </summary>
        [TestMethod]
        public void GivenWebAndIntranetServerLocation_WhenInstalledWebServer_ThenNotInstalledInDesiredLocation()
        {
            // prepare

            var iisApplication = new IisApplication
            {
                Location = IisApplicationLocation.Both,
                InstalledRoles = "Web server",
            };

            // assert

            Assert.IsFalse(iisApplication.InstalledInDesiredLocation);
        }

        /// <summary>
        /// An extra intranet role makes a WebServer-only target fail, so the check is stricter than
        /// asking whether the desired role is present.
        /// </summary>
        [TestMethod]
        public void GivenWebServerLocation_WhenInstalledWebAndIntranetServer_ThenNotInstalledInDesiredLocation()
        {
            // prepare

            var iisApplication = new IisApplication
            {
                Location = IisApplicationLocation.WebServer,
                InstalledRoles = "Web server,Intranet server",
            };

            // assert

            Assert.IsFalse(iisApplication.InstalledInDesiredLocation);
        }
    }
}

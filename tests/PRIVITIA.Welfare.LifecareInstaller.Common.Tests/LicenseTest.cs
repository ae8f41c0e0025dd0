/*
 * Feeds malformed keys to License's static checks. ValidateLicenseKey must return false for null,
 * blank, free text and an underscore-separated key, and GetLicenseFileName must throw a plain
 * Exception whose message depends on whether a domain was given.
 */
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Tests
{
    /// <summary>
    /// The licence key check stays in force: no key is made up here, so only refusal is shown.
    /// </summary>
    [TestClass]
    public class LicenseTest
    {
        [TestMethod]
        public void MalformedKeysAreRefused()
        {
            Assert.IsFalse(License.ValidateLicenseKey(null));
            Assert.IsFalse(License.ValidateLicenseKey("   "));
            Assert.IsFalse(License.ValidateLicenseKey("no licence key"));
            Assert.IsFalse(License.ValidateLicenseKey("AB_CDEF_GHIJ"));
        }

        [TestMethod]
        public void NoLicenceFileNameForAMalformedKey()
        {
            // Without a domain the message is just "Invalid license". With one it names the domain
            // and ends with a period.
            Assert.AreEqual("Invalid license", Assert.ThrowsExactly<Exception>(() => License.GetLicenseFileName("bad")).Message);
            Assert.AreEqual("Invalid license for domain ALFA.",
                Assert.ThrowsExactly<Exception>(() => License.GetLicenseFileName("bad.lcn", "ALFA")).Message);
        }
    }
}

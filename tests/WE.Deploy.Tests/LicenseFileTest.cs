/*
 * Reads small licence texts in sectioned key=value form, with ; comment lines, through
 * LicenseFile. It checks the named properties, their defaults and how a malformed key is treated.
 */
using System.IO;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using WE.Deploy.Entities;

namespace WE.Deploy.Tests
{
    [TestClass]
    public class LicenseFileTest
    {
        private static LicenseFile Parse(string text)
        {
            // Encodes the text with the same UTF-8 that the file is then read with.
            return new LicenseFile(new MemoryStream(Encoding.UTF8.GetBytes(text)), Encoding.UTF8);
        }

        [TestMethod]
        public void ParsesCustomerAndCountry()
        {
            var licence = Parse("; licence\r\n[KUND]\r\nNamn=Testkommun\r\nKundId=42\r\nCustomerGuid=6f1c\r\nIssuedTimeStamp=20240101\r\n[CCC]\r\nLAND=fi\r\n");

            Assert.AreEqual("Testkommun", licence.CustomerName);
            Assert.AreEqual("42", licence.CustomerId);
            Assert.AreEqual("6f1c", licence.CustomerGuid);
            Assert.AreEqual("fi", licence.Country);
            // KundId 42 gives "042", and in the next test 12345 gives "1234": the result has at
            // least three digits and at most four.
            Assert.AreEqual("042", licence.StrippedCustomerId);
            Assert.AreEqual("Testkommun", licence.Read("KUND", "Namn"));
        }

        [TestMethod]
        public void CountryDefaultsToSwedenAndIdKeepsFourDigits()
        {
            var licence = Parse("[KUND]\r\nKundId=12345\r\n");

            // With no [CCC] section, the country is "se".
            Assert.AreEqual("se", licence.Country);
            Assert.AreEqual("1234", licence.StrippedCustomerId);
        }

        [TestMethod]
        public void BrokenKeyIsRefused()
        {
            var licence = Parse("[KUND]\r\nNamn=Testkommun\r\nLicenseKey=NOT A-KEY\r\n");

            Assert.AreEqual("NOT A-KEY", licence.LicenseKey);
            // The property returns the key exactly as written. Validation and GetLicenseFileName
            // are separate static calls, and the second throws LicenseException for this key.
            Assert.IsFalse(LicenseFile.ValidateLicenseKey(licence.LicenseKey));
            Assert.ThrowsExactly<LicenseException>(() => LicenseFile.GetLicenseFileName(licence.LicenseKey));
        }
    }
}

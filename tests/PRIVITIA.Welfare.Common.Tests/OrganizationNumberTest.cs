/*
 * Checks that OrganizationNumber.IsValid under sv-SE accepts a ten-digit number and its
 * twelve-digit form, which is the same digits prefixed with "16".
 */
using System.Globalization;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Formatters;

namespace PRIVITIA.Welfare.Common.Tests
{
    [TestClass]
    public class OrganizationNumberTest
    {
        [TestMethod]
        public void TwelveDigitFormIsValidWhereTheTenDigitFormIs()
        {
            var se = new CultureInfo("sv-SE");
            Assert.IsTrue(OrganizationNumber.IsValid("5560160680", se));
            Assert.IsTrue(OrganizationNumber.IsValid("165560160680", se));
        }
    }
}

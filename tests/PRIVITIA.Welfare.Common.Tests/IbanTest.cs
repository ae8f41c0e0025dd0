/*
 * Checks Iban.IsValid for Finland. The given IBAN passes, and the same string with "00" appended
 * fails, so extra trailing digits are not accepted.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Formatters;

namespace PRIVITIA.Welfare.Common.Tests
{
    /// <summary>
    /// Iban with the Finnish implementation.
    /// </summary>
    [TestClass]
    public class IbanTest
    {
        [TestMethod]
        public void FinnishIbanWithTrailingDigitsIsNotValid()
        {
            Assert.IsTrue(Iban.IsValid("FI2112345600000785", "FI"));
            Assert.IsFalse(Iban.IsValid("FI211234560000078500", "FI"));
        }
    }
}

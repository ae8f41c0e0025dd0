/*
 * Checks that TimeFormatter.ToTimeString puts the two fraction digits after the colon, and that a
 * fraction that rounds up carries into the whole part.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Formatters;

namespace PRIVITIA.Welfare.Common.Tests
{
    [TestClass]
    public class TimeFormatterTest
    {
        [TestMethod]
        public void FractionRoundingUpCarriesIntoTheWholePart()
        {
            Assert.AreEqual("8:30", TimeFormatter.ToTimeString(8.30));
            // 2.996 rounds to 3.00, so the whole part becomes 3 and the digits after the colon
            // become 00.
            Assert.AreEqual("3:00", TimeFormatter.ToTimeString(2.996));
        }
    }
}

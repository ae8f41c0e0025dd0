/*
 * Each test sets the thread culture before calling PersonId. The TestInitialize and TestCleanup
 * pair saves and restores that culture, so a culture set here does not carry into other tests run
 * on the same thread.
 */
using System.Globalization;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Formatters;

namespace PRIVITIA.Welfare.Common.Tests
{
    /// <summary>
    /// PersonId's Norwegian and Swedish rules, under the culture they read from the current thread.
    /// </summary>
    [TestClass]
    public class PersonIdTest
    {
        private CultureInfo _culture;

        [TestInitialize]
        public void SaveCulture() => _culture = Thread.CurrentThread.CurrentCulture;

        [TestCleanup]
        public void RestoreCulture() => Thread.CurrentThread.CurrentCulture = _culture;

        [TestMethod]
        public void Norwegian_DNumberOfDay31IsValidAndItsGenderIsReadFromTheThirdIndividualDigit()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("nb-NO");
            // day 31 + 40, 1 January 1985, individual number 123
            Assert.IsTrue(PersonId.IsValid("71018512372"));
            // The individual number is 123, and the test expects its third digit, 3, to give
            // "Male".
            Assert.AreEqual("Male", PersonId.GetGender("71018512372"));
        }

        [TestMethod]
        public void Swedish_ShortFormKeepsTheYearAndAnImpossibleDateIsAnIllegalFormat()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("sv-SE");
            Assert.AreEqual("811218", PersonId.ShortStripTransform("811218-9876"));
            // Month 13 is not a date, so DoTransform returns the text "Illegal format" rather than
            // throwing.
            Assert.AreEqual("Illegal format", PersonId.DoTransform("198113189876"));
        }
    }
}

/*
 * Checks that SoapComparer.Compare matches elements by namespace rather than by prefix. In
 * Identical mode, a message under the envelope prefix "s" equals itself, while a changed value
 * makes the messages differ. In SchemaSubset mode, an actual message whose body elements use
 * another prefix passes when it holds every expected element, even alongside extra ones.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.Common.Web.Services.Tests
{
    [TestClass]
    public class SoapComparerTest
    {
        /// <summary>
        /// {0} is the envelope's prefix and {1} the body content.
        /// </summary>
        private const string Envelope = "<{0}:Envelope xmlns:{0}=\"http://schemas.xmlsoap.org/soap/envelope/\"><{0}:Body>{1}</{0}:Body></{0}:Envelope>";

        [TestMethod]
        public void ComparesMessagesWhoseEnvelopeHasAnotherPrefix()
        {
            string message = string.Format(Envelope, "s", "<GetResponse xmlns=\"urn:sample\"><Result>1</Result></GetResponse>");

            Assert.IsTrue(SoapComparer.Compare(message, message, SoapComparisonMode.Identical));
            // Only the text of Result differs, and Identical mode catches that.
            Assert.IsFalse(SoapComparer.Compare(message, message.Replace(">1<", ">2<"), SoapComparisonMode.Identical));
        }

        [TestMethod]
        public void SchemaSubsetFindsANamespaceBoundToAnotherPrefix()
        {
            string expected = string.Format(Envelope, "soap", "<a:GetResponse xmlns:a=\"urn:sample\"><a:Result /></a:GetResponse>");
            string actual = string.Format(Envelope, "soap", "<b:GetResponse xmlns:b=\"urn:sample\"><b:Result /><b:Extra /></b:GetResponse>");

            // The prefixes a and b are bound to the same namespace, and the extra element in
            // actual is allowed.
            Assert.IsTrue(SoapComparer.Compare(expected, actual, SoapComparisonMode.SchemaSubset));
            // Renaming Result leaves the expected element missing from actual, so the subset check
            // fails.
            Assert.IsFalse(SoapComparer.Compare(expected, actual.Replace("b:Result", "b:Other"), SoapComparisonMode.SchemaSubset));
        }
    }
}

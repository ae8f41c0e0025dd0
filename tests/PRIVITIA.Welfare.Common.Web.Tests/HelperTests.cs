/*
 * Checks that PushHeader and PopHeader on a NameValueCollection act as a stack per header name:
 * each pop returns the current value and leaves the value pushed before it visible.
 */
using System.Collections.Specialized;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.Common.Web.Tests
{
    [TestClass]
    public class HelperTests
    {
        [TestMethod]
        public void PopHeaderRestoresThePreviousValueOfAStack()
        {
            var headers = new NameValueCollection();
            headers.PushHeader("X-Target", "first");
            headers.PushHeader("X-Target", "second");
            headers.PushHeader("X-Target", "third");

            Assert.AreEqual("third", headers.PopHeader("X-Target"));
            Assert.AreEqual("second", headers["X-Target"]);
            Assert.AreEqual("second", headers.PopHeader("X-Target"));
            Assert.AreEqual("first", headers["X-Target"]);
        }
    }
}

/*
 * Checks QueryStrings parsing: setting a parsed key changes only its value in ToString and keeps
 * the key order. A value is split at the first '=' only, so YWJj== keeps its padding.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.Common.Web.Tests
{
    [TestClass]
    public class QueryStringsTests
    {
        [TestMethod]
        public void IndexerReplacesTheValueOfAParsedKey()
        {
            var qs = new QueryStrings("?domain=a&x=1");

            qs["domain"] = "b";

            Assert.AreEqual("b", qs["domain"]);
            Assert.AreEqual("?domain=b&x=1", qs.ToString());
        }

        [TestMethod]
        public void ValueWithAnEqualsSignIsKept()
        {
            var qs = new QueryStrings("?token=YWJj==&x=1");

            Assert.AreEqual("YWJj==", qs["token"]);
            Assert.AreEqual("1", qs["x"]);
        }
    }
}

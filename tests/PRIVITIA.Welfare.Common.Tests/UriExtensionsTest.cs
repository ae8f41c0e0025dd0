/*
 * Checks that AddQueryStringParameter escapes a value that holds query and fragment delimiters, so
 * the value stays one parameter beside the existing one.
 */
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Extensions;

namespace PRIVITIA.Welfare.Common.Tests
{
    [TestClass]
    public class UriExtensionsTest
    {
        [TestMethod]
        public void AddedParameterValueKeepsAmpersandEqualsPlusAndHash()
        {
            Uri uri = new Uri("http://localhost/api?a=1").AddQueryStringParameter("q", "x&y=z+w#v");

            // There are exactly two pairs only if the '&' inside the value was escaped.
            string[] pairs = uri.Query.TrimStart('?').Split('&');
            Assert.AreEqual(2, pairs.Length);
            Assert.AreEqual("a=1", pairs[0]);
            Assert.AreEqual("q=x&y=z+w#v", Uri.UnescapeDataString(pairs[1]));
            // An unescaped '#' would have started a fragment and cut the value short.
            Assert.AreEqual(string.Empty, uri.Fragment);
        }
    }
}

/*
 * Checks that Presentation.MinifyContent strips the spaces around ':' and ';' and drops a line
 * starting with "//", while keeping the "//" inside an absolute url().
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Web.Resources;

namespace PRIVITIA.Welfare.Common.Web.Tests
{
    [TestClass]
    public class PresentationTests
    {
        [TestMethod]
        public void MinifyKeepsAnAbsoluteUrl()
        {
            var css = ".a { background: url(http://example.com/a.png); color: red; }\n// note\n.b { color: blue; }";

            Assert.AreEqual(".a {background:url(http://example.com/a.png);color:red;}.b {color:blue;}",
                Presentation.MinifyContent(css));
        }
    }
}

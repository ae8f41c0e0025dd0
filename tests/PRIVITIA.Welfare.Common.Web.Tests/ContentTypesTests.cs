/*
 * Checks ContentTypes.FromFilename on the two-part extension .pcf.Z, on an upper-case one-part
 * extension, and on an unknown extension, which falls back to application/octet-stream.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.Common.Web.Tests
{
    [TestClass]
    public class ContentTypesTests
    {
        [TestMethod]
        public void FromFilenameKnowsTheTwoPartCompressedFontExtension()
        {
            Assert.AreEqual("application/x-font", ContentTypes.FromFilename("fonts/helvR12.pcf.Z"));
            // one-part extensions are found as before
            Assert.AreEqual("application/x-font", ContentTypes.FromFilename("fonts/helvR12.PCF"));
            Assert.AreEqual("application/octet-stream", ContentTypes.FromFilename("data.tar.unknown"));
        }
    }
}

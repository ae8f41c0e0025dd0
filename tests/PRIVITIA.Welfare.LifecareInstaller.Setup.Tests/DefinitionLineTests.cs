/*
 * Checks that CreateLine empties the second semicolon-separated column of a definition line. Also
 * checks that EncodingHelper.GetEncoding picks an encoding from raw bytes: a byte order mark
 * first, then valid UTF-8, then the system default.
 */
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Tests
{
    [TestClass]
    public class DefinitionLineTests
    {
        [TestMethod]
        public void CreateLineClearsTheUpdateColumn()
        {
            Assert.AreEqual("kar.exe;;bin;m3server;", "kar.exe;3.1;bin;m3server;".CreateLine());
        }

        [TestMethod]
        public void EncodingFollowsByteOrderMarkElseUtf8ElseAnsi()
        {
            Assert.AreEqual(Encoding.Unicode, EncodingHelper.GetEncoding(new byte[] { 0xFF, 0xFE, 0x41, 0 }));
            // Compared by WebName, so any UTF-8 instance passes whatever its byte order mark
            // setting.
            Assert.AreEqual(Encoding.UTF8.WebName, EncodingHelper.GetEncoding(Encoding.UTF8.GetBytes("åäö")).WebName);
            // 0xE5 followed by 0x42 is not a valid UTF-8 sequence, so the helper falls back to
            // Encoding.Default.
            Assert.AreEqual(Encoding.Default, EncodingHelper.GetEncoding(new byte[] { 0x41, 0xE5, 0x42 }));
        }
    }
}

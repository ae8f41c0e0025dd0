/*
 * Tests that ConfigurationFileParser reads ini text into sections and keys, and that Lines gives
 * the file back, including lines it does not parse. Parse feeds the text through a UTF-8 memory
 * stream.
 */
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using WE.Deploy.DAL;
using WE.Deploy.Interfaces;

namespace WE.Deploy.Tests
{
    /// <summary>An ini file (as dbapi.ini) read by ConfigurationFileParser and written back from its Lines.</summary>
    [TestClass]
    public class ConfigurationFileTest
    {
        private static IConfigurationFile Parse(string text) =>
            ConfigurationFileParser.Parse(new MemoryStream(Encoding.UTF8.GetBytes(text)), Encoding.UTF8);

        [TestMethod]
        public void ValueMayContainAnEqualsSign()
        {
            // The key ends at the first equals sign, so the rest is the value with its own equals
            // signs, and the line is written back unchanged.
            var file = Parse("[KI0]\r\nConnection=Server=srv;Database=KI0\r\n");

            Assert.AreEqual("Server=srv;Database=KI0", file.Read("KI0", "Connection"));
            CollectionAssert.AreEqual(new[] { "[KI0]", "Connection=Server=srv;Database=KI0" }, file.Lines.ToArray());
        }

        [TestMethod]
        public void LinesBeforeTheFirstSectionAreWrittenBack()
        {
            var file = Parse("; written by the installer\r\n[KI0]\r\nUser=ki0\r\n");
            file.Write("KI0", "Password", "pw");
            file.WriteLine("; end");

            // The comment before the first section stays in place, Password is added after User in
            // KI0, and an empty line separates the section from the appended "; end".
            CollectionAssert.AreEqual(new[] { "; written by the installer", "[KI0]", "User=ki0", "Password=pw", "", "; end" }, file.Lines.ToArray());
        }
    }
}

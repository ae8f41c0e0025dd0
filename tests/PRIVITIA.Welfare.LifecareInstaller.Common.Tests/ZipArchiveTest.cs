/*
 * Opens a text file as a zip in read mode and expects InvalidDataException. It then requires the
 * file to open with FileShare.None, which succeeds only if the failed ZipArchive released its
 * handle.
 */
using System;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.LifecareInstaller.Common.IO;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Tests
{
    [TestClass]
    public class ZipArchiveTest
    {
        [TestMethod]
        public void AFileThatIsNoZipIsReleasedWhenOpeningFails()
        {
            // A unique name keeps runs from colliding; the file is deleted in the finally block
            // whether or not the assertions pass.
            var path = Path.Combine(Path.GetTempPath(), "notazip-" + Guid.NewGuid().ToString("N") + ".zip");
            File.WriteAllText(path, "not a zip archive");
            try
            {
                Assert.Throws<InvalidDataException>(() => new ZipArchive(path, ZipArchiveMode.Read));

                // the file can be opened for writing again
                File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}

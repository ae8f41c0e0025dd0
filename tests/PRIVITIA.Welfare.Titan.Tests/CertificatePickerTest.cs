/*
 * Checks that CertificateHandler.GetUserInfo opens a CertificatePicker listing every matching card
 * when two are in the store. StartXvfb runs a virtual X server and sets DISPLAY before any form
 * opens. A WinForms timer that ticks inside the picker's modal loop reads the list box, records
 * the entries and the selected index, and closes the picker without a choice, so GetUserInfo
 * throws. The finally block removes the certificates and stops Xvfb.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Titan.Security;

namespace PRIVITIA.Welfare.Titan.Tests
{
    [TestClass]
    public class CertificatePickerTest
    {
        // Starts its own Xvfb (Debian package xvfb) on a display number Xvfb picks itself (-displayfd 1
        // writes it to stdout) and points DISPLAY at it before Mono's WinForms opens its first form.
        private static Process StartXvfb()
        {
            Process xvfb;
            try
            {
                // "-nolisten tcp" keeps the server off the network, and the 1024x768x24 screen
                // gives the forms room to lay out.
                xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp -screen 0 1024x768x24")
                    { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            }
            catch (System.ComponentModel.Win32Exception)
            {
                Assert.Fail("Xvfb is not installed (apt-get install xvfb)");
                return null;
            }
            // Stderr is redirected, so it is drained asynchronously; otherwise Xvfb could block on
            // a full pipe.
            xvfb.ErrorDataReceived += (s, e) => { };
            xvfb.BeginErrorReadLine();
            // The first line on stdout is the display number that Xvfb chose.
            var display = xvfb.StandardOutput.ReadLine();
            Assert.IsFalse(string.IsNullOrEmpty(display), "Xvfb gave no display number");
            // DISPLAY takes the form ":N"; Trim removes any trailing whitespace from the read
            // line.
            Environment.SetEnvironmentVariable("DISPLAY", ":" + display.Trim());
            return xvfb;
        }

        [TestMethod]
        [Timeout(60000)]
        public void GetUserInfo_WithTwoCards_OpensPickerListingBoth()
        {
            var store = new X509Store("MY", StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            var first = CertificateHandlerTest.MakeCertificate("TEST SITHS e-id Person ID 3 CA", "SE2321000016-7T5X");
            var second = CertificateHandlerTest.MakeCertificate("TEST SITHS e-id Person ID 3 CA", "SE2321000016-8K2M");
            var xvfb = StartXvfb();
            var listed = new List<string>();
            // -2 cannot be a SelectedIndex (-1 means no selection), so it shows whether the tick
            // ever got to read the list.
            var selected = -2;
            // Runs inside the picker's modal loop: reads its list, then closes it without a choice.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // A WinForms timer ticks through the message loop, so this runs while the picker's
                // modal loop is active on the same thread.
                var picker = Application.OpenForms.OfType<CertificatePicker>().FirstOrDefault();
                // Until the picker exists and is shown, the tick returns and the timer keeps
                // firing every 200 ms.
                if (picker == null || !picker.Visible)
                {
                    return;
                }
                // The timer is stopped first so a later tick cannot read the list again while the
                // form closes.
                timer.Stop();
                // Find with false searches only the form's direct controls, and Single requires
                // exactly one "CertificateList".
                var list = (ListBox)picker.Controls.Find("CertificateList", false).Single();
                // Cast<string> expects the picker to fill the list with strings.
                listed.AddRange(list.Items.Cast<string>());
                selected = list.SelectedIndex;
                picker.Close();
            };
            try
            {
                store.Add(first);
                store.Add(second);
                // The timer must run before GetUserInfo, since that call blocks in the picker's
                // modal loop until the tick closes it.
                timer.Start();
                // Closed without a choice, the picker gives no certificate.
                var error = Assert.ThrowsExactly<Exception>(() => new CertificateHandler().GetUserInfo(out _, out _));
                Assert.AreEqual("No certificate found", error.Message);
                CollectionAssert.Contains(listed, "CN: TEST SITHS e-id Person ID 3 CA, Serial number: SE2321000016-7T5X");
                CollectionAssert.Contains(listed, "CN: TEST SITHS e-id Person ID 3 CA, Serial number: SE2321000016-8K2M");
                // The picker is expected to preselect its first entry.
                Assert.AreEqual(0, selected);
            }
            finally
            {
                timer.Dispose();
                store.Remove(first);
                store.Remove(second);
                store.Close();
                // SIGTERM, so that Xvfb removes its lock file and socket
                Process.Start("kill", "-TERM " + xvfb.Id).WaitForExit();
                // Waiting for the exit makes sure the server has finished cleaning up before the
                // next test.
                xvfb.WaitForExit();
            }
        }
    }
}

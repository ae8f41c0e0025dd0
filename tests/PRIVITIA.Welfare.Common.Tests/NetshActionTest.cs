/*
 * Tests NetshAction's parsing without running netsh. FakeNetsh serves as both process factory and
 * process: it records the ProcessStartInfo it is started with and returns its Output text as
 * standard output. One test reads URL reservations filtered by port and checks the URL helpers;
 * the other reads an SSL certificate binding.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.OS;

namespace PRIVITIA.Welfare.Common.Tests
{
    /// <summary>
    /// NetshAction reading netsh's output, with a process factory that answers as netsh does.
    /// </summary>
    [TestClass]
    public class NetshActionTest
    {
        private class FakeNetsh : IProcessFactory, IProcess
        {
            public string Output;
            public ProcessStartInfo StartInfo { get; private set; }
            public int ExitCode => 0;
            /// <summary>
            /// Each read builds a new reader over the Output bytes, so the output can be read from
            /// the start any number of times.
            /// </summary>
            public StreamReader StandardOutput => new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(Output)));
            public StreamReader StandardError => null;
            public StreamWriter StandardInput => null;
            public IProcess Start(ProcessStartInfo startInfo) { StartInfo = startInfo; return this; }
            public void WaitForExit() { }
            public void Dispose() { }
        }

        [TestMethod]
        public void ReadsUrlReservationsAndFiltersByPort()
        {
            // Holds two reservations, on ports 80 and 23610, with CRLF line ends. GetPaths(23610)
            // must keep only the second.
            var netsh = new FakeNetsh { Output = "\r\nURL Reservations:\r\n-----------------\r\n\r\n    Reserved URL            : http://+:80/Temporary_Listen_Addresses/\r\n        User: \\Everyone\r\n            Listen: Yes\r\n\r\n    Reserved URL            : https://+:23610/Agent/\r\n        User: NT AUTHORITY\\NETWORK SERVICE\r\n" };
            var action = new NetshAction(null, netsh);

            var paths = action.GetPaths(23610);

            // The recorded StartInfo shows which netsh command NetshAction issued.
            Assert.AreEqual("http show urlacl", netsh.StartInfo.Arguments);
            Assert.AreEqual(1, paths.Count);
            Assert.AreEqual("https://+:23610/Agent/", paths[0].Path);
            Assert.AreEqual(@"NT AUTHORITY\NETWORK SERVICE", paths[0].User);
            // As the expected values show, GetPathWithScheme replaces only the scheme, while
            // GetPathFromUrl turns the host into "+" and adds a trailing slash.
            Assert.AreEqual("http://+:23610/Agent/", action.GetPathWithScheme(paths[0].Path, "http"));
            Assert.AreEqual("http://+:8080/App/", action.GetPathFromUrl("http://server:8080/App"));
        }

        [TestMethod]
        public void ReadsSslCertificateBindings()
        {
            // This output uses bare LF line ends, unlike the reservation output, and holds a
            // single binding, so Single succeeds.
            var netsh = new FakeNetsh { Output = "SSL Certificate bindings:\n-------------------------\n\n    IP:port                      : 0.0.0.0:443\n    Certificate Hash             : 0a1b2c\n    Application ID               : {4dc3e181-e14b-4a21-b022-59fc669b0914}\n" };

            var binding = new NetshAction(null, netsh).GetSslCertificates(443).Single();

            Assert.AreEqual("0.0.0.0:443", binding.IpPort);
            Assert.AreEqual("0a1b2c", binding.CertificateThumbprint);
            Assert.AreEqual("{4dc3e181-e14b-4a21-b022-59fc669b0914}", binding.ApplicationId);
        }
    }
}

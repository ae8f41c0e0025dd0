/*
 * Sends SMS, e-mail and relay messages through MessageClient to a MessageGatewayServer on a
 * loopback port, then inspects what the server's Store kept under the id each send returns.
 * StartServer writes a temporary meta file holding the gateway address, the agent's user name and
 * password, and a syslog URI, then points the static ConfigurationManager at it. Every Client()
 * call reads that shared setting. The last test swaps in a meta file without a password and
 * restores the original afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MessageGateway;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Messaging.Tests
{
    /// <summary>
    /// Sends messages through MessageClient to the MessageGateway stand-in on 127.0.0.1, its address and
    /// credentials read from a file:// meta source.
    /// </summary>
    [TestClass]
    public class MessageClientTest
    {
        static MessageGatewayServer _server;
        static string _directory;

        [ClassInitialize]
        public static void StartServer(TestContext context)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new MessageGatewayServer(port);

            _directory = Path.Combine(Path.GetTempPath(), "msgtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_directory);
            var meta = Path.Combine(_directory, "meta.xml");
            File.WriteAllText(meta, @"<Meta>
  <Common><Services><SysLog><SysLogServiceUri>file://dev/null</SysLogServiceUri></SysLog><MessageGateway><Agent><Configuration>
    <Username>welfare</Username><Password>secret</Password>
  </Configuration></Agent></MessageGateway></Services></Common>
  <Public><Address><common_messagegateway_welfare>" + _server.Url + @"</common_messagegateway_welfare></Address></Public>
</Meta>");
            // MetaServiceLocal is cleared and MetaServiceUri is set on the static manager, so the
            // setting holds for every later test in the process until something changes it.
            ConfigurationManager.MetaServiceLocal = null;
            ConfigurationManager.MetaServiceUri = new Uri(meta);
        }

        [ClassCleanup]
        public static void StopServer()
        {
            // The null check covers a StartServer that failed before the server was created.
            _server?.Dispose();
            Directory.Delete(_directory, true);
        }

        /// <summary>
        /// Each call makes a new client. "Tests" is the source the gateway records for each message
        /// it receives.
        /// </summary>
        static MessageClient Client() => new MessageClient("Tests", new ExecutionContext());

        [TestMethod]
        public void SendSmsReachesTheGateway()
        {
            // The returned id is the key under which the server's Store keeps the message, so each
            // stored field can be compared with what was sent.
            var id = Client().SendSms("Welfare", "+46701234567", "Your appointment is at 10:00");

            var stored = _server.Store.Get(id);
            Assert.IsNotNull(stored);
            Assert.AreEqual("SMS", stored.Message.Type);
            CollectionAssert.AreEqual(new[] { "+46701234567" }, stored.Message.Recipients);
            Assert.AreEqual("Your appointment is at 10:00", stored.Message.Text);
            Assert.AreEqual("Welfare", stored.Message.Sender);
            Assert.AreEqual("*", stored.Domain);
            Assert.AreEqual("*", stored.ApiDomain);
            Assert.AreEqual("Tests", stored.Source);
        }

        [TestMethod]
        public void SendEmailReachesTheGatewayWithCcAndBcc()
        {
            var id = Client().SendEmail("noreply@welfare.example", new List<string> { "anna@example.com" },
                new List<string> { "bo@example.com" }, new List<string> { "cecilia@example.com" }, "Report", "The report is ready.");

            var stored = _server.Store.Get(id);
            Assert.IsNotNull(stored);
            Assert.AreEqual("EMAIL", stored.Message.Type);
            // Cc and Bcc recipients are flattened into one list after the To entry and marked with
            // CC: and BCC: prefixes.
            CollectionAssert.AreEqual(new[] { "anna@example.com", "CC:bo@example.com", "BCC:cecilia@example.com" }, stored.Message.Recipients);
            Assert.AreEqual("Report", stored.Message.Subject);
            Assert.AreEqual("The report is ready.", stored.Message.Text);
        }

        [TestMethod]
        public void SendEmailCarriesAttachmentsAsBase64WithParameters()
        {
            var attachment = new MessageAttachment { Name = "a.txt", Data = new byte[] { 1, 2, 3 } };
            attachment.Parameters["kind"] = "text";

            var id = Client().SendEmail("noreply@welfare.example", "anna@example.com", "Files", "See attached.",
                new List<MessageAttachment> { attachment });

            var sent = _server.Store.Get(id).Message.Attachments.Single();
            Assert.AreEqual("a.txt", sent.Name);
            // The bytes 1, 2, 3 encode in Base64 as AQID, and the attachment's one parameter
            // travels with it.
            Assert.AreEqual("AQID", sent.Base64Data);
            Assert.AreEqual("kind", sent.Parameters.Single().Key);
        }

        [TestMethod]
        public void SmsSenderLongerThanElevenCharactersIsRefused()
        {
            var before = _server.Store.All().Length;

            // The 13-character sender exceeds the 11-character limit. The unchanged Store count
            // shows that nothing reached the gateway.
            var e = Assert.ThrowsExactly<Exception>(() => Client().SendSms("WelfareCenter", "+46701234567", "Hi"));

            StringAssert.Contains(e.Message, "11 characters");
            Assert.AreEqual(before, _server.Store.All().Length);
        }

        [TestMethod]
        public void RelayOfAKnownTypeIsRefused()
        {
            // A relay naming the known type SMS is expected to throw the base Exception exactly.
            Assert.ThrowsExactly<Exception>(() => Client().SendRelay("SMS", "+46701234567", null, "Hi"));
        }

        [TestMethod]
        public void GatewayFaultWithErrorId1BecomesCommonException()
        {
            // An empty recipient list is expected to make the gateway reply with a fault whose
            // error id is 1, and the client turns that fault into CommonException exactly.
            Assert.ThrowsExactly<CommonException>(() => Client().SendSms(new List<string>(), "nobody to send to"));
        }

        [TestMethod]
        public void ClientWithoutAPasswordIsNotEnabled()
        {
            // With the full meta file the client is enabled, and a file with a user name but no
            // password must disable it. MetaServiceUri is restored in finally so later tests keep
            // the gateway settings.
            Assert.IsTrue(Client().IsEnabled());

            var meta = Path.Combine(_directory, "nopassword.xml");
            File.WriteAllText(meta, "<Meta><Common><Services><MessageGateway><Agent><Configuration><Username>welfare</Username>" +
                "</Configuration></Agent></MessageGateway></Services></Common></Meta>");
            var configured = ConfigurationManager.MetaServiceUri;
            ConfigurationManager.MetaServiceUri = new Uri(meta);
            try
            {
                Assert.IsFalse(Client().IsEnabled());
            }
            finally
            {
                ConfigurationManager.MetaServiceUri = configured;
            }
        }
    }
}

/*
 * Opens a logged-in session on the security service. The constructor connects through the base
 * Connection, then sends a PrivateConnect login message and reads its reply, so construction waits
 * for the server's answer. Close sends PrivateDisconnect first and ignores any failure from it,
 * then closes the base connection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace PRIVITIA.Welfare.Common.TSS {
    using MessageProtocol;

    internal class TssConnection : Connection {
        private const string SecurityServiceService = "\\\\progid:Titan.QSecurityService.1";

        public TssConnection(string hostname, Stream stream, string username, string password, string domain)
            : base(hostname, stream, SecurityServiceService) {
            // Login runs inside the constructor, so a failed send or read throws out of
            // construction.
            SendLoginRequest(hostname, username, password, domain);
        }

        public override void Close() {
            try {
                // Logout has to run before base.Close while the stream is still open, and
                // swallowing its exception lets base.Close run regardless.
                SendLogoutRequest();
            }
            catch (System.Exception) {
                // Bury: logout is not critical
            }
            base.Close();
        }

        // Helper

        private void SendLoginRequest(string hostname, string username, string password, string domain) {
            // Reuse the same encoder as for the other direction
            var stream = new MemoryStream();
            // The payload fields are written in this order: protocol version, connection ID
            // string, password, domain, host name, then an empty string.
            var messageStream = new MessageStream(stream);
            messageStream.WriteNullString(CmpVersion);
            messageStream.WriteNullString(GetConnectedUser(username));
            messageStream.WriteNullString(password);
            messageStream.WriteNullString(domain);
            messageStream.WriteNullString(hostname);
            messageStream.WriteNullString("");            

            // The whole buffered payload goes out as a single PrivateConnect message.
            SendData(ControlType.PrivateConnect, stream.ToArray(), 0);

            ReadLoginResponse();
        }

        /// <summary>
        /// Read unencrypted reply to login.
        /// </summary>
        private LoginMessageResponse ReadLoginResponse() {
            byte[] rdata;
            MessageHeader rheader;
            // ReadRespone fills the header and payload through out parameters.
            ReadRespone(out rheader, out rdata);
            return new LoginMessageResponse(rheader, rdata);
        }

        private void SendLogoutRequest() {
            // The empty MemoryStream gives a zero-length payload, so logout carries no body.
            var stream = new MemoryStream();
            SendData(ControlType.PrivateDisconnect, stream.ToArray(), 0);
        }

        // ID for an open connection.

        private static string GetConnectedUser(string user) {
            var os = Environment.OSVersion.Version;
            // For example, OS version 10.0 becomes "Windows 10.0".
            var osId = string.Format("Windows {0}.{1}", os.Major, os.Minor);
            var hostname = new PRIVITIA.Welfare.Common.OS.IPGlobalProperties().HostName;
            string applicationId;
            var entryAssembly = Assembly.GetEntryAssembly();
            // GetEntryAssembly can return null, for instance when called from unmanaged code, so
            // the process name is used instead.
            if (entryAssembly == null) {
                applicationId = Process.GetCurrentProcess().ProcessName;
            }
            else {
                applicationId = string.Format("{0} {1}",
                    Path.GetFileName(entryAssembly.Location),
                    entryAssembly.GetName().Version);
            }
            // This builds a backslash-separated ID: system, host, application with version, a
            // fixed 0*0 screen, then the user.
            return string.Format("\\\\progid:Titan.QSecurityConnection" +
                "\\system:{0}\\host:{1}\\application:{2} {3}\\screen:0*0\\{4}",
                osId, hostname, applicationId, CmpVersion, user);
        }
    }
}

/*
 * Adds login and logout exchanges to a Connection to the security service. Login packs client and
 * user details into one payload, sends it as a private connect and reads the reply. Disposal sends
 * a private disconnect once, then releases the base connection.
 */
using Velletec.TSS.Client.MessageProtocol;

using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;

namespace Velletec.TSS.Client
{
    internal class TssConnection : Connection
    {
        private const string ServiceName = "\\\\progid:Titan.QSecurityService.1";
        private bool _disposed = false;

        public TssConnection(ITcpClientFactory tcpClientFactory, string hostName, int port)
            : base(tcpClientFactory, hostName, port, ServiceName)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            try
            {
                // Logout is sent synchronously and any failure is ignored, so disposing an already
                // broken connection still releases the base resources.
                SendLogoutRequestAsync()
                    .GetAwaiter()
                    .GetResult();
            }
            catch
            {
            }

            // Set only after the logout attempt, so a second Dispose call neither sends another
            // logout nor reaches the base disposal again.
            _disposed = true;

            base.Dispose(disposing);
        }

        public async Task SendLoginRequestAsync(string userId, string password, string tssDomain)
        {
            var stream = new MemoryStream();

            var messageStream = new MessageStream(stream);

            // Field order is fixed: version, user descriptor, password, domain, this host name,
            // then an empty string.
            messageStream.WriteNullString(CmpVersion);
            messageStream.WriteNullString(GetConnectedUser(userId));
            messageStream.WriteNullString(password);
            messageStream.WriteNullString(tssDomain);
            messageStream.WriteNullString(HostName);
            messageStream.WriteNullString("");

            // The reply is read right after sending, which keeps the request and its response
            // paired on the stream.
            await SendDataAsync(ControlType.PrivateConnect, stream.ToArray(), 0);
            await ReadLoginResponseAsync();
        }

        private async Task<LoginMessageResponse> ReadLoginResponseAsync()
        {
            var (responseHeader, responseData) = await ReadResponseAsync();

            return new LoginMessageResponse(responseHeader, responseData);
        }

        private Task SendLogoutRequestAsync()
        {
            var stream = new MemoryStream();

            // The logout carries an empty payload, and only the control type marks it as a
            // disconnect.
            return SendDataAsync(ControlType.PrivateDisconnect, stream.ToArray(), 0);
        }

        private static string GetConnectedUser(string userId)
        {
            // Only the major and minor numbers are used, so version 10.0.19045 is reported as
            // Windows 10.0.
            Version version = Environment.OSVersion.Version;
            string operatingSystem = $"Windows {version.Major}.{version.Minor}";
            string clientName = IPGlobalProperties.GetIPGlobalProperties().HostName;

            string applicationName;
            Assembly assembly = Assembly.GetEntryAssembly();
            // With no managed entry assembly, the process name replaces the file name and version.
            if (assembly == null)
            {
                applicationName = Process.GetCurrentProcess().ProcessName;
            }
            else
            {
                applicationName = $"{Path.GetFileName(assembly.Location)} {assembly.GetName().Version}";
            }

            return string.Concat(
                "\\\\progid:Titan.QSecurityConnection",
                "\\system:", operatingSystem,
                "\\host:", clientName,
                "\\application:", applicationName, " 5.00.000",
                @"\screen:0*0\",
                userId);
        }
    }
}

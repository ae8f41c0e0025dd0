/*
 * HMAC between the identity provider and its clients: each message sent through the endpoint
 * carries an Hmac header (V1 namespace) "timestamp|Base64(HMAC-SHA256(key, action|timestamp))"
 * made with the helper's certificate key; each message received must carry a valid one not older
 * than five minutes, unless the system has the DoNotUseHMAC feature. The client signs requests
 * and verifies replies, the service verifies requests and signs replies.
 */
using System;
using System.Globalization;
using System.Security;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class HmacVerificationEndpointBehavior : IEndpointBehavior, IClientMessageInspector, IDispatchMessageInspector
    {
        private const string HeaderName = "Hmac";
        /// <summary>
        /// This is a skew allowed in both directions, because Verify compares the absolute
        /// difference. A timestamp six minutes in the future fails just as one six minutes old
        /// does.
        /// </summary>
        private static readonly TimeSpan MaximumAge = TimeSpan.FromMinutes(5);
        /// <summary>
        /// One instance is added both as the client inspector and as the dispatch inspector, so a
        /// single behavior on an endpoint signs outgoing messages and verifies incoming ones with
        /// the same helper and key.
        /// </summary>
        private readonly IHmacVerificationHelper _helper;

        /// <summary>
        /// Uses HmacVerificationHelper, so the key, the feature switch and the logging come from
        /// the system domain's configuration.
        /// </summary>
        public HmacVerificationEndpointBehavior()
            : this(new HmacVerificationHelper())
        {
        }

        public HmacVerificationEndpointBehavior(IHmacVerificationHelper helper)
        {
            _helper = helper;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(this);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            Sign(request);
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            Verify(reply);
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            Verify(request);
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            // Sign needs a message to add the header to, so nothing is signed when there is no
            // reply.
            if (reply != null)
            {
                Sign(reply);
            }
        }

        private void Sign(Message message)
        {
            // The round-trip "o" format of a UTC time ends in Z, so Verify's RoundtripKind parse
            // gets a Utc time back. Neither this text nor Base64 contains '|', so the header value
            // splits into exactly two parts.
            string timestamp = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            // The digest covers action|timestamp, so a header copied onto a message with a
            // different action no longer matches.
            string value = timestamp + "|" + ComputeDigest(message.Headers.Action, timestamp);
            message.Headers.Add(MessageHeader.CreateHeader(HeaderName, Constants.HeaderNamespaceV1, value));
        }

        private void Verify(Message message)
        {
            // The feature only turns verification off. Sign still adds the header, so a peer that
            // does verify keeps working.
            if (_helper.HasDoNotUseHmacFeatureOnSystem())
            {
                return;
            }
            int index = message.Headers.FindHeader(HeaderName, Constants.HeaderNamespaceV1);
            if (index == -1)
            {
                // Fail always throws, so execution never reaches GetHeader with index -1.
                Fail("HMAC header is missing from " + message.Headers.Action);
            }
            string value = message.Headers.GetHeader<string>(index);
            // A null header value becomes empty, which splits into one part and so fails as
            // malformed.
            string[] parts = (value ?? string.Empty).Split('|');
            DateTime timestamp;
            if (parts.Length != 2 || !DateTime.TryParse(parts[0], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out timestamp))
            {
                Fail("HMAC header is malformed: " + value);
            }
            else if ((DateTime.UtcNow - timestamp.ToUniversalTime()).Duration() > MaximumAge)
            {
                Fail("HMAC header has expired: " + parts[0]);
            }
            else if (!FixedTimeEquals(parts[1], ComputeDigest(message.Headers.Action, parts[0])))
            {
                Fail("HMAC of " + message.Headers.Action + " does not match.");
            }
            // This line is reached only when every check has passed, because each Fail throws.
            _helper.ReportDebug("HMAC verified for " + message.Headers.Action);
        }

        private static bool FixedTimeEquals(string a, string b)
        {
            // Seeding diff with the XOR of the lengths makes strings of different lengths unequal
            // even when one is a prefix of the other. The loop then ORs in every character
            // difference over the shorter length and never exits early.
            int diff = a.Length ^ b.Length;
            for (int i = 0; i < a.Length && i < b.Length; i++)
            {
                diff |= a[i] ^ b[i];
            }
            return diff == 0;
        }

        private string ComputeDigest(string action, string timestamp)
        {
            // The key is fetched from the helper for every digest, and each HMACSHA256 instance is
            // disposed after one hash.
            using (var hmac = new HMACSHA256(_helper.GetCertificateKey()))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(action + "|" + timestamp)));
            }
        }

        private void Fail(string message)
        {
            // The error is reported to the helper before it is thrown, so the failure is logged
            // even if a caller catches the SecurityException.
            var exception = new SecurityException(message);
            _helper.ReportError(message, exception);
            throw exception;
        }
    }

    /// <summary>
    /// The system domain's HMAC settings: the key is the Base64 value of the configuration key
    /// Common.Services.IdentityProvider.Hmac.Key, logging goes to SysLog.
    /// </summary>
    public class HmacVerificationHelper : IHmacVerificationHelper
    {
        public const string KeyConfigurationKey = "Common.Services.IdentityProvider.Hmac.Key";

        public void ReportError(string logMessage, Exception ex = null)
        {
            // A new SysLog for the system domain is created on every call.
            new SysLog("HmacVerification", ConfigurationManager.SystemDomain).ReportError(logMessage, ex);
        }

        public void ReportDebug(string logMessage)
        {
            new SysLog("HmacVerification", ConfigurationManager.SystemDomain).ReportDebug(logMessage);
        }

        public bool HasDoNotUseHmacFeatureOnSystem()
        {
            return FeatureControl.HasFeature(ConfigurationManager.SystemDomain, "Common.Features.DoNotUseHMAC");
        }

        public byte[] GetCertificateKey()
        {
            // The key is read from configuration on each call. A value that is not valid Base64
            // makes Convert.FromBase64String throw FormatException, which then surfaces from Sign
            // or Verify.
            return Convert.FromBase64String(ConfigurationManager.GetReader(ConfigurationManager.SystemDomainId).ReadString(KeyConfigurationKey));
        }
    }
}

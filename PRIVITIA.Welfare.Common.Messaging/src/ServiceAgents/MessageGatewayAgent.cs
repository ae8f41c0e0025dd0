/*
 * Reads the gateway settings from the current domain's configuration and passes a message to one
 * of four versioned agent classes. The settings are exposed as properties that read configuration
 * on each access. Version picks the agent class. The address comes from WebAddress for a public
 * endpoint, or from InternalAddress otherwise, and is passed in with the username and password.
 * IsEnabled reports whether all three settings resolve to non-empty values.
 */
using System;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.Common.Configuration;
using System.Threading.Tasks;

namespace PRIVITIA.Welfare.Common.Messaging.ServiceAgents
{
    internal class MessageGatewayAgent
    {
        public ExecutionContext ExecutionContext { get; private set; }
        private readonly bool _publicEndpoint = true;
        private readonly IConfigurationManager _configurationManager = null;
        private readonly SubSystem _subSystem;

        public MessageGatewayAgent(ExecutionContext context, bool publicEndpoint = true, SubSystem subSystem = SubSystem.Welfare, IConfigurationManager configurationManager = null)
        {
            ExecutionContext = context;
            _publicEndpoint = publicEndpoint;
            _subSystem = subSystem;
            // A null configuration manager falls back to the shared ConfigurationManager instance.
            _configurationManager = configurationManager ?? ConfigurationManager.Instance;
            // Runs on every construction, and the clients build a new agent for each send.
            ServicePointManagerExtensions.EnsureModernProtocols();
        }

        /// <summary>
        /// A missing username yields null, whereas a missing password throws. SendMessage can
        /// therefore proceed without a username.
        /// </summary>
        private string UserName
        {
            get
            {
                string value;
                if (!_configurationManager.GetReader(ExecutionContext.CurrentDomain.DomainId).TryGetString("Common.Services.MessageGateway.Agent.Configuration.Username", out value))
                    return null;
                return value;
            }
        }

        private string Password
        {
            get
            {
                string value;
                if (!_configurationManager.GetReader(ExecutionContext.CurrentDomain.DomainId).TryGetString("Common.Services.MessageGateway.Agent.Configuration.Password", out value))
                    throw new ApplicationException("Common.Services.MessageGateway.Agent.Configuration.Password is not specified");
                return value;
            }
        }

        /// <summary>
        /// An absent setting gives version 4.
        /// </summary>
        private int Version
        {
            get
            {
                int value;
                if (!_configurationManager.GetReader(ExecutionContext.CurrentDomain.DomainId).TryGetInt("Common.Services.MessageGateway.Agent.Configuration.Version", out value))
                    return 4; // default
                return value;
            }
        }

        /// <summary>
        /// Values outside 1 to 4 give an empty string, which leaves an empty version segment in the
        /// configuration keys built from it.
        /// </summary>
        public string VersionString
        {
            get
            {
                switch (Version)
                {
                    case 1: return "V1";
                    case 2: return "V2";
                    case 3: return "V3";
                    case 4: return "V4";
                    default: return "";
                }
            }
        }

        /// <summary>
        /// Looks up a subsystem-specific key first (Welfare or Education) and falls back to the
        /// private gateway key. The fallback uses ReadUri instead of TryReadUri, so its failure is
        /// left to the reader.
        /// </summary>
        private string WebAddress
        {
            get
            {
                string value;

                var versionString = VersionString;

                string address;
                switch (_subSystem)
                {
                    case SubSystem.Welfare:
                        address = "mak://common_messagegateway_welfare/" + versionString + "/MessageGateway.svc";
                        break;
                    case SubSystem.Education:
                        address = "mak://common_messagegateway_education/" + versionString + "/MessageGateway.svc";
                        break;
                    default:
                        // Only Welfare and Education are mapped. Any other subsystem throws here,
                        // and IsEnabled turns that into false.
                        throw new ConfigurationException(string.Format("Invalid cloud enum {0}", _subSystem));
                }

                var configurationReader2 = _configurationManager.GetReader(ExecutionContext.CurrentDomain.DomainId);

                Uri uri;
                if (configurationReader2.TryReadUri(address, out uri))
                    value = uri.ToString();
                else
                {
                    address = "mak://common_messagegateway_private" + "/" + versionString + "/MessageGateway.svc";
                    value = configurationReader2.ReadUri(address).ToString();
                }

                // After the fallback, the message names the private key, because address was
                // overwritten.
                if (String.IsNullOrEmpty(value))
                    throw new ConfigurationException("Public address " + address + " is not specified");
                return value;
            }
        }

        private string InternalAddress
        {
            get
            {
                // Unlike WebAddress, the internal address has no fallback key.
                string value = (_configurationManager.GetReader(ExecutionContext.CurrentDomain.DomainId).ReadUri(String.Format("mak://common_messagegatewayservice/{0}/MessageGateway.svc", VersionString)).ToString());
                if (String.IsNullOrEmpty(value))
                    throw new ApplicationException("Public address common_messagegatewayservice is not specified");
                return value;
            }
        }

        public void SendMessage(Message message, string source, out string messageId)
        {
            // Version is read once for the switch. UserName, Password and the address are then
            // read in argument order, so a missing password throws before the address is resolved.
            switch (Version)
            {
                case 1: new MessageGatewayAgentV1(ExecutionContext, UserName, Password, _publicEndpoint ? WebAddress : InternalAddress, _publicEndpoint).SendMessage(message, source, out messageId); break;
                case 2: new MessageGatewayAgentV2(ExecutionContext, UserName, Password, _publicEndpoint ? WebAddress : InternalAddress, _publicEndpoint).SendMessage(message, source, out messageId); break;
                case 3: new MessageGatewayAgentV3(ExecutionContext, UserName, Password, _publicEndpoint ? WebAddress : InternalAddress, _publicEndpoint).SendMessage(message, source, out messageId); break;
                case 4: new MessageGatewayAgentV4(ExecutionContext, UserName, Password, _publicEndpoint ? WebAddress : InternalAddress, _publicEndpoint).SendMessage(message, source, out messageId); break;
                default: throw new ApplicationException("Version not supported!");
            }
        }

        /// <summary>
        /// Same dispatch as SendMessage, but it returns the versioned agent's task instead of an
        /// out parameter. An unsupported version throws synchronously rather than through a faulted
        /// task.
        /// </summary>
        public Task<string> SendMessageAsync(Message message, string source)
        {
            switch (Version)
            {
                case 1: return new MessageGatewayAgentV1(ExecutionContext, UserName, Password, _publicEndpoint ? WebAddress : InternalAddress, _publicEndpoint).SendMessageAsync(message, source);
                case 2: return new MessageGatewayAgentV2(ExecutionContext, UserName, Password, _publicEndpoint ? WebAddress : InternalAddress, _publicEndpoint).SendMessageAsync(message, source);
                case 3: return new MessageGatewayAgentV3(ExecutionContext, UserName, Password, _publicEndpoint ? WebAddress : InternalAddress, _publicEndpoint).SendMessageAsync(message, source);
                case 4: return new MessageGatewayAgentV4(ExecutionContext, UserName, Password, _publicEndpoint ? WebAddress : InternalAddress, _publicEndpoint).SendMessageAsync(message, source);
                default: throw new ApplicationException("Version not supported!");
            }
        }

        public bool IsEnabled()
        {
            try
            {
                // Checking stops at the first empty value. Any exception along the way, such as a
                // missing password or an unmapped subsystem, is caught and reported as false.
                return !(String.IsNullOrEmpty(UserName) || String.IsNullOrEmpty(Password) || String.IsNullOrEmpty(_publicEndpoint ? WebAddress : InternalAddress));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

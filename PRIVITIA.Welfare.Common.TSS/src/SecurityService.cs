/*
 * Runs a client session against a central security server over one connection made by a connection
 * factory. Every operation builds a MessageRequest that starts with a request-code string, sends
 * it with SendSimpleRequest and reads the typed reply fields back in a fixed order. A connect
 * method must succeed first: it sets _connection, SecurityId, User and the server-supplied
 * properties, and almost every other method throws TssException while _connection is null. On a
 * failed result most methods read the Status property, which sends another request on the same
 * connection, and wrap that status in a TssException. Close and Dispose send a disconnect request,
 * then close the connection and drop it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.Common.TSS.Exceptions;
using PRIVITIA.Welfare.Common.TSS.MessageProtocol;

namespace PRIVITIA.Welfare.Common.TSS
{
    /// <inheritdoc />
    public class SecurityService : ISecurityService, IDisposable
    {
        /// <summary>
        /// Default TSS port number.
        /// </summary>
        public const int DefaultPort = 2100;

        /// <summary>
        /// Set only by the configuration-domain constructor and used only in the configuration
        /// error messages of ConnectUserPassword; the other constructors leave it null.
        /// </summary>
        private readonly string _metaDomain;
        /// <summary>
        /// Creates the socket connection in the connect methods; the internal constructor takes it
        /// as a parameter so tests can pass their own factory.
        /// </summary>
        private readonly IConnectionFactory _connectionFactory;
        /// <summary>
        /// The local machine name, read once at construction and sent as the last field of the
        /// login, password and lookup requests.
        /// </summary>
        private readonly string _hostname;
        /// <summary>
        /// These three hold the default server address and domain, taken from constructor arguments
        /// or from configuration. ConnectUserPassword always uses them, and ConnectSecurityId falls
        /// back to them after a socket failure.
        /// </summary>
        private readonly string _tssHost;
        private readonly int _tssPort;
        private readonly string _tssDomain;
        /// <summary>
        /// Filled from the property block of a login reply and by SetProperty. Nothing here clears
        /// it, so keys from an earlier login stay unless a later reply or SetProperty overwrites
        /// them.
        /// </summary>
        private readonly Dictionary<string, string> _properties;

        /// <summary>
        /// Null means not connected. The connect paths assign it and Close sets it back to null.
        /// </summary>
        private IConnection _connection;
        /// <summary>
        /// The role object opened by the last successful ActivateRole; Disconnect clears it when a
        /// connection exists.
        /// </summary>
        private ISecurityObject _role;

        /// <inheritdoc />
        public string User { get; private set; }
        /// <inheritdoc />
        public string Password { get; private set; }
        /// <inheritdoc />
        public string Domain
        {
            get
            {
                return _tssDomain;
            }
        }
        /// <inheritdoc />
        public string Host
        {
            get
            {
                return _tssHost;
            }
        }
        /// <inheritdoc />
        public string RealServer { get; private set; }
        /// <inheritdoc />
        public ISecurityObject Role
        {
            get
            {
                // Only ActivateRole assigns _role, so reading Role before a successful activation,
                // or after a disconnect, throws.
                if (_role == null)
                {
                    throw new ApplicationException("Role is null. Did you connect with @SecurityId.");
                }
                return _role;
            }
        }
        /// <inheritdoc />
        public SecurityId SecurityId { get; private set; }
        /// <inheritdoc />
        public Status Status
        {
            get
            {
                // Returns code -1 without any network traffic when there is no connection.
                if (_connection == null)
                {
                    return new Status
                    {
                        Code = -1,
                        Description = "not connected to TSS"
                    };
                }

                // The reply carries the description before the code, so the reads below must keep
                // that order.
                var request = new MessageRequest().
                    AppendLengthString("8");

                try
                {
                    var response = _connection.SendSimpleRequest(request);

                    var description = response.ReadLengthString();
                    var code = response.ReadInt32();

                    return new Status
                    {
                        Code = code,
                        Description = description
                    };
                }
                catch (Exception e)
                {
                    // Any failure while sending or reading becomes code 0 with the error text, so
                    // callers that build TssException(Status) after a failed call get their
                    // exception and not a second one from here.
                    return new Status
                    {
                        Code = 0,
                        Description = string.Format("Communication error: {0}", e.Message)
                    };
                }
            }
        }

        /// <inheritdoc />
        public string GetProperty(string key)
        {
            // Uses the Dictionary indexer, so an unknown key throws KeyNotFoundException rather
            // than returning null.
            return _properties[key];
        }

        /// <inheritdoc />
        public void SetProperty(string key, string value)
        {
            // Changes only the local map; nothing is sent to the server.
            _properties[key] = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityService"/> class.
        /// The TSS host name and TSS domain are determined by the reading the follow configuration keys:
        /// <list type="bullet">
        /// <item>PCC.Ciceron.SecurityServer</item>
        /// <item>PCC.Ciceron.SecurityDomain</item>
        /// </list>
        /// </summary>
        /// <param name="context">The execution context.</param>
        /// <exception cref="System.InvalidOperationException">Unable to read configuration.</exception>
        public SecurityService(IExecutionContext context)
            : this(context.CurrentDomain)
        {
        }

        /// <summary>
        /// Chains with a null host, the default port and a null domain, then overrides them from
        /// the configuration reader for this domain id. A missing key leaves host or domain null,
        /// and the error only appears later in ConnectUserPassword.
        /// </summary>
        public SecurityService(IConfigurationDomain domain)
            : this(new ConnectionFactory(), null, DefaultPort, null)
        {
            _metaDomain = domain.DomainId;

            var reader = ConfigurationManager.GetReader(_metaDomain);

            if (reader.ContainsKey("PCC.Ciceron.SecurityServer"))
            {
                var value = reader.ReadString("PCC.Ciceron.SecurityServer");

                // Splits at the first colon only. "srv:2200" gives host "srv" and port 2200, and
                // "srv" alone keeps DefaultPort 2100. "srv:2200:x" passes "2200:x" to int.Parse,
                // which throws FormatException.
                var tokens = value.Split(new[] { ':' }, 2);
                if (tokens.Length == 2)
                {
                    _tssHost = tokens[0];
                    _tssPort = int.Parse(tokens[1]);
                }
                else
                {
                    _tssHost = value;
                }
            }
            if (reader.ContainsKey("PCC.Ciceron.SecurityDomain"))
            {
                _tssDomain = reader.ReadString("PCC.Ciceron.SecurityDomain");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityService" /> class.
        /// </summary>
        /// <param name="tssHost">The host name of TSS server.</param>
        /// <param name="tssPort">The port number TSS server.</param>
        /// <param name="tssDomain">The TSS domain.</param>
        public SecurityService(string tssHost, int tssPort, string tssDomain)
            : this(new ConnectionFactory(), tssHost, tssPort, tssDomain)
        {
            // Checks run after the chained constructor has already stored the values. An empty
            // domain string is accepted; only null is rejected.
            if (string.IsNullOrEmpty(tssHost))
            {
                throw new ArgumentException(
                    "required tssHost parameter is empty/null",
                    "tssHost"
                );
            }
            if (tssDomain == null)
            {
                throw new ArgumentNullException("tssDomain");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityService"/> class for UnitTesting purpose.
        /// </summary>
        /// <param name="connectionFactory">The connection factory.</param>
        internal SecurityService(IConnectionFactory connectionFactory, string tssHost, int tssPort, string tssDomain)
        {
            // Starts the identity strings as empty rather than null, so User can be written into
            // requests even before a login sets it.
            Password = "";
            RealServer = "";
            User = "";
            _connectionFactory = connectionFactory;

            var hostProperties = new IPGlobalProperties();
            _hostname = hostProperties.HostName;

            _tssHost = tssHost;
            _tssPort = tssPort;
            _tssDomain = tssDomain;

            _properties = new Dictionary<string, string>();
        }

        /// <summary>
        /// Closes the connection to TSS.
        /// The connection is not usable after calling this method.
        /// </summary>
        public void Close()
        {
            // Errors from Disconnect are swallowed so the connection is still closed. The inner
            // finally sets _connection to null even when _connection.Close throws, and that
            // exception then propagates.
            try
            {
                Disconnect();
            }
            catch (Exception)
            {
                // we tried to disconnect cleanly...
            }
            finally
            {
                try
                {
                    if (_connection != null)
                    {
                        _connection.Close();
                    }
                }
                finally
                {
                    _connection = null;
                }
            }
        }

        /// <inheritdoc />
        public void ActivateRole(string role)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            // The previous role is closed before the new one is opened, so if activation fails no
            // role remains active.
            if (_role != null)
            {
                _role.Close();
                _role = null;
            }

            // If the role cannot be opened, OpenObject throws TssOpenException here and there is
            // nothing to clean up yet.
            var roleObj = OpenObject(role, SecurityObjectType.Role,
                OpenAttribute.Read | OpenAttribute.Write);
            // Starts as Failed so that if the send or the read throws, the finally block still
            // closes roleObj.
            var result = TssResult.Failed;
            try
            {
                var request = new MessageRequest().
                    AppendLengthString("21").
                    AppendUInt32(roleObj.Pointer);

                result = _connection.SendSimpleRequest(request).ReadTssResult();

                if (result == TssResult.Succeeded)
                {
                    // Hands roleObj over to _role; this is the only case in which the finally
                    // block leaves it open.
                    _role = roleObj;
                }
                else
                {
                    // Status is read while evaluating the throw, before the finally block runs, so
                    // the status request goes out before the role object is closed.
                    throw new TssException(Status);
                }
            }
            finally
            {
                if (result != TssResult.Succeeded)
                {
                    roleObj.Close();
                }
            }
        }

        /// <inheritdoc />
        public void CompressServer()
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            var request = new MessageRequest().
                AppendLengthString("26");

            // The reply holds only a result; anything other than Succeeded turns into a
            // TssException carrying the server status.
            var result = _connection.SendSimpleRequest(request).ReadTssResult();

            if (result != TssResult.Succeeded)
            {
                throw new TssException(Status);
            }
        }

        /// <inheritdoc />
        public void LockServer()
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            // Lock and unlock use the same request code; the trailing byte 1 selects lock and 0
            // selects unlock.
            var request = new MessageRequest().
                AppendLengthString("25").
                AppendByte(0x01);

            var result = _connection.SendSimpleRequest(request).ReadTssResult();

            if (result != TssResult.Succeeded)
            {
                throw new TssException(Status);
            }
        }

        /// <inheritdoc />
        public void UnlockServer()
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            var request = new MessageRequest().
                AppendLengthString("25").
                AppendByte(0x00);

            var result = _connection.SendSimpleRequest(request).ReadTssResult();

            if (result != TssResult.Succeeded)
            {
                throw new TssException(Status);
            }
        }

        /// <inheritdoc />
        public bool VerifyPassword(string password)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            // Checks the password of the current User. Both Succeeded and SucceededWithInfo count
            // as a match, and any other result returns false without throwing.
            var request = new MessageRequest().
                AppendLengthString("32").
                AppendLengthString(User).
                AppendLengthString(password).
                AppendLengthString(_hostname);

            var result = _connection.SendSimpleRequest(request).ReadTssResult();

            return result == TssResult.Succeeded || result == TssResult.SucceededWithInfo;
        }

        /// <inheritdoc />
        public bool SetPassword(string oldPassword, string newPassword)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            // Sends the old and the new password in that order after User. Failure is reported
            // only through the false return value, never as an exception.
            var request = new MessageRequest().
                AppendLengthString("33").
                AppendLengthString(User).
                AppendLengthString(oldPassword).
                AppendLengthString(newPassword).
                AppendLengthString(_hostname);

            var result = _connection.SendSimpleRequest(request).ReadTssResult();

            return result == TssResult.Succeeded || result == TssResult.SucceededWithInfo;
        }

        /// <inheritdoc />
        public void ConnectWithLocalUser()
        {
            // Calls ConnectUserPassword directly, which skips the non-empty password check in
            // Connect. It still needs a configured host and domain.
            ConnectUserPassword("LocalUser", string.Empty);
            Password = string.Empty;
            // RealServer comes from the host inside the SecurityId the server returned, not from
            // the configured host.
            RealServer = SecurityId.Host;
        }

        /// <inheritdoc />
        public void Connect(string user, string password)
        {
            // Both arguments must be non-empty for every user value, including the special names
            // handled by the switch below.
            if (string.IsNullOrEmpty(user))
            {
                throw new ArgumentException(
                    "required user parameter is empty/null",
                    "user"
                );
            }
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentException(
                    "required password parameter is empty/null",
                    "password"
                );
            }

            switch (user)
            {
                case "@CurrentLogon":
                    ConnectCurrentLogon();
                    break;
                // For "@SecurityId" the password argument carries a serialized SecurityId, which
                // is parsed and used in place of credentials.
                case "@SecurityId":
                    ConnectSecurityId(new SecurityId(password));
                    break;
                // Any other user name goes through the configured host and domain as an ordinary
                // password login.
                default:
                    ConnectUserPassword(user, password);
                    break;
            }

            Password = password;
            // Both connect paths set SecurityId before returning normally, so its Host is
            // available here.
            RealServer = SecurityId.Host;
        }

        private static void ConnectCurrentLogon()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Tries the host and port carried inside the SecurityId first. Only a SocketException
        /// triggers the retry against the configured default; with no configured host the original
        /// socket error is rethrown.
        /// </summary>
        private void ConnectSecurityId(SecurityId securityId)
        {
            try
            {
                _connection = _connectionFactory.ConnectTss(
                    securityId.Host,
                    securityId.Port,
                    "@SecurityId",
                    securityId.ToString(),
                    securityId.Domain
                );
            }
            catch (SocketException)
            {
                if (string.IsNullOrEmpty(_tssHost))
                {
                    throw;
                }

                // retry using the default host/port
                _connection = _connectionFactory.ConnectTss(
                    _tssHost,
                    _tssPort,
                    "@SecurityId",
                    securityId.ToString(),
                    securityId.Domain
                );
            }

            // The reply fields come in this order: result, a null-terminated security id, the
            // user, an optional extra string, then the optional property block.
            var request = new MessageRequest().
                AppendLengthString("27").
                AppendLengthString("@SecurityId").
                AppendLengthString(_hostname);
            var response = _connection.SendSimpleRequest(request);

            var result = response.ReadTssResult();
            // Unlike ConnectUserPassword, these fields are read before the result is checked.
            // SecurityId, User and the properties are therefore updated even when the login is
            // then rejected with TssException.
            SecurityId = new SecurityId(response.ReadNullString());
            User = response.ReadLengthString();

            // An extra length string may follow the user; it is read and discarded so the property
            // block that follows lines up.
            if (!response.EndOfData)
            {
                response.ReadLengthString();
            }

            ReadProperties(response);

            if (result != TssResult.Succeeded && result != TssResult.SucceededWithInfo)
            {
                throw new TssException(Status);
            }
        }

        private void ConnectUserPassword(string user, string password)
        {
            // Configuration is checked before any socket is opened, so a missing host or domain
            // fails fast with InvalidOperationException.
            if (string.IsNullOrEmpty(_tssHost))
            {
                throw new InvalidOperationException(
                    string.Format("no TSS host (PCC.Ciceron.SecurityServer) configured for MetaDomain: {0}", _metaDomain)
                );
            }
            if (_tssDomain == null)
            {
                throw new InvalidOperationException(
                    string.Format("no TSS domain (PCC.Ciceron.SecurityDomain) configured for MetaDomain: {0}", _metaDomain)
                );
            }

            _connection = _connectionFactory.ConnectTss(
                _tssHost,
                _tssPort,
                user,
                password,
                _tssDomain
            );

            // A user name that starts with "@Support", in any letter case, selects request code
            // "40" instead of "1". For example "@SUPPORTdesk" uses "40" and "operator" uses "1".
            // The request layout is the same either way.
            var requestType = user.StartsWith("@Support", StringComparison.InvariantCultureIgnoreCase) ? "40" : "1";
            var request = new MessageRequest().
                AppendLengthString(requestType).
                AppendLengthString(user).
                AppendNullString(password).
                AppendLengthString(_hostname);
            var response = _connection.SendSimpleRequest(request);

            var result = response.ReadTssResult();
            // The result is checked before the other fields are read. On failure _connection stays
            // assigned, and Status is read over it.
            if (result != TssResult.Succeeded && result != TssResult.SucceededWithInfo)
            {
                throw new TssException(Status);
            }

            SecurityId = new SecurityId(response.ReadNullString());
            User = response.ReadLengthString();
            ReadProperties(response);
        }

        /// <summary>
        /// The property block is optional. When present it is an Int32 count followed by that many
        /// key/value string pairs, and a later duplicate key overwrites an earlier one. A count of
        /// zero or less reads nothing, because the loop tests count-- &gt; 0.
        /// </summary>
        private void ReadProperties(SimpleMessageResponse response)
        {
            if (response.EndOfData)
            {
                return;
            }

            var count = response.ReadInt32();

            while (count-- > 0)
            {
                var key = response.ReadLengthString();
                var value = response.ReadLengthString();
                _properties[key] = value;
            }
        }

        private bool Disconnect()
        {
            // The identity strings are cleared even when there is no connection, and that case
            // returns true without any request.
            RealServer = "";
            User = "";
            Password = "";

            if (_connection == null)
            {
                return true;
            }

            _role = null;

            var request = new MessageRequest().
                AppendLengthString("2");
            // Returns whether the server reported Succeeded; Close ignores this value.
            var result = _connection.SendSimpleRequest(request).ReadTssResult();

            return result == TssResult.Succeeded;
        }

        /// <inheritdoc />
        [Obsolete("Please use LookupUserId instead.")]
        public string LookupUserid(string idType, string id)
        {
            // Forwards unchanged to LookupUserId.
            return LookupUserId(idType, id);
        }

        /// <inheritdoc />
        public string LookupUserId(string idType, string id)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            // No result code is read: whatever string the server returns is handed back, so a
            // failed lookup does not become a TssException here.
            var request = new MessageRequest().
                AppendLengthString("34").
                AppendLengthString(User).
                AppendLengthString(idType).
                AppendLengthString(id).
                AppendLengthString(_hostname);

            return _connection.SendSimpleRequest(request).ReadLengthString();
        }

        /// <inheritdoc />
        public IdAndType LookupPersonId(string userId)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            var request = new MessageRequest().
                AppendLengthString("36").
                AppendLengthString(User).
                AppendLengthString(userId).
                AppendLengthString(_hostname);

            var response = _connection.SendSimpleRequest(request);

            // The id type is read before the id, the reverse of the order in which IdAndType is
            // filled.
            var idType = response.ReadLengthString();
            var id = response.ReadLengthString();

            return new IdAndType
            {
                Id = id,
                IdType = idType,
            };
        }

        /// <inheritdoc />
        public string CreateToken(string metaDomainId, string clientId, string scope,
            TimeSpan lifetime, IDictionary<string, string> properties)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            // The whole dictionary goes to DictionaryUtil.Encode, which produces the single string
            // sent in the request.
            var propertyMetadata = DictionaryUtil.Encode(properties);

            var request = new MessageRequest().
                AppendLengthString("35").
                AppendLengthString(User).
                AppendLengthString(metaDomainId).
                AppendLengthString(clientId).
                AppendLengthString(scope).
                AppendInt32((int)lifetime.TotalSeconds).
                AppendLengthString(propertyMetadata).
                AppendLengthString(_hostname);

            var response = _connection.SendSimpleRequest(request);

            var value = response.ReadLengthString();

            // An empty or null token counts as failure and is turned into a TssException carrying
            // the server status.
            if (string.IsNullOrEmpty(value))
            {
                throw new TssException(Status);
            }
            return value;
        }

        /// <inheritdoc />
        public string CreateIdentity(string userId, IDictionary<string, string> properties)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            // Unlike CreateToken, this request sends neither the current User nor the host name.
            var propertyMetadata = DictionaryUtil.Encode(properties);

            var request = new MessageRequest().
                AppendLengthString("37").
                AppendLengthString(userId).
                AppendLengthString(propertyMetadata);

            var value = _connection.SendSimpleRequest(request).ReadLengthString();

            if (string.IsNullOrEmpty(value))
            {
                throw new TssException(Status);
            }
            return value;
        }

        /// <inheritdoc />
        public string CreateArtifact(string identityKey)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            var request = new MessageRequest().
                AppendLengthString("38").
                AppendLengthString(identityKey);

            // An empty reply counts as failure, the same as in CreateIdentity.
            var value = _connection.SendSimpleRequest(request).ReadLengthString();

            if (string.IsNullOrEmpty(value))
            {
                throw new TssException(Status);
            }
            return value;
        }

        /// <inheritdoc />
        public void RemoveIdentity(string identityKey)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            var request = new MessageRequest().
                AppendLengthString("39").
                AppendLengthString(identityKey);

            // result is either SUCCESS or ERROR.
            //   removal of an unknown identity key is successful
            //   ERROR is returned if the identity key has an artifact.
            _connection.SendSimpleRequest(request).ReadTssResult();
        }

        /// <inheritdoc />
        public ISecurityObject CreateObject(string id, SecurityObjectType type)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            // The type goes over the wire as its Int32 value, and the reply is turned into an
            // object by the shared HandleObjectResponse.
            var request = new MessageRequest().
                AppendLengthString("20").
                AppendLengthString(id).
                AppendInt32((int)type);

            var response = _connection.SendSimpleRequest(request);

            return HandleObjectResponse(id, type, response);
        }

        /// <inheritdoc />
        public ISecurityObject OpenObject(string id, SecurityObjectType type, OpenAttribute attribute)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            // The OpenAttribute flags are combined bitwise and sent as a single Int32.
            var request = new MessageRequest().
                AppendLengthString("3").
                AppendLengthString(id).
                AppendInt32((int)type).
                AppendInt32((int)attribute);

            var response = _connection.SendSimpleRequest(request);

            return HandleObjectResponse(id, type, response);
        }

        /// <summary>
        /// Reads a UInt32 pointer. If it is all ones, the next UInt32 is used instead. A pointer of
        /// zero means the create or open failed and throws TssOpenException with the status and id.
        /// Otherwise the object wraps the shared connection, the id, the type and the pointer.
        /// </summary>
        private ISecurityObject HandleObjectResponse(string id, SecurityObjectType type, SimpleMessageResponse response)
        {
            var pointer = response.ReadUInt32();

            if (pointer == 0xffffffff)
            {
                pointer = response.ReadUInt32();
            }

            if (pointer == 0x0)
            {
                throw new TssOpenException(Status, id);
            }

            return new SecurityObject(_connection, id, type, pointer);
        }

        /// <inheritdoc />
        public bool DeleteObject(string id, SecurityObjectType type, DeleteAttribute attribute)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }
            var deleted = false;
            // The object is opened for write, authority and exclusive use before deleting. If it
            // cannot be opened, TssOpenException propagates rather than the method returning
            // false.
            var obj = OpenObject(id, type, OpenAttribute.Write | OpenAttribute.Authority | OpenAttribute.Exclusive);

            try
            {
                var request = new MessageRequest().
                    AppendLengthString("10").
                    AppendUInt32(obj.Pointer).
                    AppendInt32((int)attribute);

                deleted = _connection.SendSimpleRequest(request).ReadTssResult() == TssResult.Succeeded;
            }
            finally
            {
                // The handle is closed here only when the delete did not succeed; after a
                // successful delete it is not closed.
                if (!deleted)
                {
                    obj.Close();
                }
            }

            return deleted;
        }

        /// <inheritdoc/>
        public string GetEdlevoDataRolesWithGroups(IEnumerable<string> roleIds , bool onlyVisibleFunctions)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            // A null collection is treated as empty. ToList materializes it once, so the count
            // written below and the ids that follow come from the same items. For example, ids "A"
            // and "B" with true send count 2, "A", "B", then 1.
            roleIds = (roleIds ?? Enumerable.Empty<string>()).ToList();

            var request = new MessageRequest().
                AppendLengthString("45").
                AppendInt32(roleIds.Count());

            foreach (string id in roleIds)
            {
                request.AppendLengthString(id);
            }

            request.AppendInt32(onlyVisibleFunctions ? 1 : 0);

            var response = _connection.SendSimpleRequest(request);
            return response.ReadLengthString();
        }

        /// <inheritdoc />
        public string GetEdlevoDataRolesWithGroupsFromUrls(IEnumerable<string> functionIds, bool onlyVisibleFunctions)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            functionIds = (functionIds ?? Enumerable.Empty<string>()).ToList();

            // Same layout as the role variant, but it sends function ids under request code "47".
            var request = new MessageRequest().
                AppendLengthString("47").
                AppendInt32(functionIds.Count());

            foreach (string url in functionIds)
            {
                request.AppendLengthString(url);
            }

            request.AppendInt32(onlyVisibleFunctions ? 1 : 0);

            var response = _connection.SendSimpleRequest(request);
            return response.ReadLengthString();
        }

        /// <inheritdoc/>
        public string GetEdlevoDataRoles(IEnumerable<string> roleIds, bool onlyVisibleFunctions)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            roleIds = (roleIds ?? Enumerable.Empty<string>()).ToList();

            // Same layout again, under request code "48".
            var request = new MessageRequest().
                AppendLengthString("48").
                AppendInt32(roleIds.Count());

            foreach (string id in roleIds)
            {
                request.AppendLengthString(id);
            }

            request.AppendInt32(onlyVisibleFunctions ? 1 : 0);

            var response = _connection.SendSimpleRequest(request);
            return response.ReadLengthString();
        }

        /// <inheritdoc/>
        public string GetEdlevoDataRolesFromUrls(IEnumerable<string> functionIds, bool onlyVisibleFunctions)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            functionIds = (functionIds ?? Enumerable.Empty<string>()).ToList();

            // Same layout again, under request code "49", carrying function ids.
            var request = new MessageRequest().
                AppendLengthString("49").
                AppendInt32(functionIds.Count());

            foreach (string url in functionIds)
            {
                request.AppendLengthString(url);
            }

            request.AppendInt32(onlyVisibleFunctions ? 1 : 0);

            var response = _connection.SendSimpleRequest(request);
            return response.ReadLengthString();
        }

        /// <summary>
        /// The number of log records asked for in each request.
        /// </summary>
        private const int LogItemChunkSize = 50;
        /// <inheritdoc />
        public IEnumerable<LogItem> GetLogItems(string logTime)
        {
            // Pages through the log. The counter i, which counts records received so far, is sent
            // as the offset. Every record ends with its own result, and records are collected
            // while that result is Succeeded. A reply that runs out of data with all records
            // successful triggers another request, and the first record with any other result ends
            // both loops.
            List<LogItem> logItems = new List<LogItem>();
            var i = 0;
            var result = TssResult.Succeeded;

            while (result == TssResult.Succeeded)
            {
                var request = new MessageRequest().
                AppendLengthString("19").
                AppendLengthString(logTime).
                AppendInt32(i).
                AppendInt32(LogItemChunkSize);

                // Unlike the other operations, this method does not check _connection before
                // sending.
                var response = _connection.SendSimpleRequest(request);

                do
                {
                    var user = response.ReadLengthString();
                    var role = response.ReadLengthString();
                    var workstation = response.ReadLengthString();
                    // Overwrites logTime with each record's time, so the next page request sends
                    // the time of the last record read along with the updated offset.
                    logTime = response.ReadLengthString();
                    var logText = response.ReadLengthString();
                    var logTypeFlags = response.ReadInt32();
                    // The fields of the record that ends the loop are read but discarded, because
                    // only successful records are added.
                    result = response.ReadTssResult();

                    if (result == TssResult.Succeeded)
                    {
                        i++;
                        LogItem logItem = new LogItem
                        {
                            User = user,
                            Role = role,
                            Workstation = workstation,
                            Time = logTime,
                            Text = logText,
                            Type = logTypeFlags
                        };
                        logItems.Add(logItem);
                    }
                } while (result == TssResult.Succeeded && !response.EndOfData);
            }

            return logItems;
        }

        /// <inheritdoc />
        public void WriteLog(string text, int type)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            var request = new MessageRequest().
                AppendLengthString("9").
                AppendLengthString(text).
                AppendInt32(type);

            // Both the text and the type are passed through unchanged, and any result other than
            // Succeeded throws.
            var result = _connection.SendSimpleRequest(request).ReadTssResult();

            if (result != TssResult.Succeeded)
            {
                throw new TssException(Status);
            }
        }

        /// <inheritdoc />
        public void DeleteLog(string time)
        {
            if (_connection == null)
            {
                throw new TssException("not connected to TSS");
            }

            var request = new MessageRequest().
                AppendLengthString("18").
                AppendLengthString(time);

            // Sends the time string exactly as given; any result other than Succeeded throws with
            // the server status.
            var result = _connection.SendSimpleRequest(request).ReadTssResult();

            if (result != TssResult.Succeeded)
            {
                throw new TssException(Status);
            }
        }

        /// <inheritdoc />
        public bool IsObject(string id, SecurityObjectType type)
        {
            try
            {
                // Opens the object for read with authority and disposes it at once, so a
                // successful probe does not leave a handle open.
                using (OpenObject(id, type, OpenAttribute.Read | OpenAttribute.Authority))
                {
                    return true;
                }
            }
            catch (TssOpenException)
            {
                return false;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Internal dispose, that can be overriden.
        /// </summary>
        /// <param name="disposing">If true, e.g not from the finalizer, it is okay
        /// to call thinks like Dispose. If false, that could be very dangerous.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path closes the connection; when called with false, nothing is
            // done.
            if (disposing)
            {
                Close();
            }
        }
    }
}

/*
 * Exposes the static ConfigurationManager through an interface. ConfigurationManagerImpl forwards
 * each member to the static class, so all state stays there and an instance only passes calls
 * along. GetWriter builds a new ConfigurationWriter over the requested domain on each call.
 * GetUserConfiguration returns a nested store that, for each read or write, builds a request keyed
 * by domain, user, context and key, and sends it to a fresh ProviderWS proxy, using the given
 * serializer to turn text into T and back. Under the file scheme no request is built at all.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;

namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// The configuration manager as an object, so that it can be passed and replaced in tests.
    /// </summary>
    public interface IConfigurationManager
    {
        /// <summary>
        /// Raised when all cached configuration values are dropped.
        /// </summary>
        event EventHandler ResetCache;

        bool IsInitialized { get; }
        string ApplicationKey { get; }
        string ApplicationDirectory { get; }
        Uri MetaServiceUri { get; set; }
        Uri MetaServiceLocal { get; }

        IConfigurationDomain SystemDomain { get; }

        /// <summary>
        /// Gets a reader of the domain's values, falling back to the system domain's values.
        /// </summary>
        IConfigurationReader2 GetReader(string domainId);
        IConfigurationReader2 GetReader(string domainId, CultureInfo culture);

        /// <summary>
        /// Gets a reader of the domain's own values only.
        /// </summary>
        IConfigurationReader2 GetDomainReader(string domainId);
        IConfigurationReader2 GetDomainReader(string domainId, CultureInfo culture);

        IConfigurationWriter GetWriter(string domainId);

        IConfigurationDomain GetDomain(string domainId);
        bool TryGetDomain(string domainId, out IConfigurationDomain domain);
        IEnumerable<IConfigurationDomain> ListDomains();

        /// <summary>
        /// T is stored as text, and the given serializer converts it in both directions.
        /// </summary>
        IUserConfigurationSerializerBase<T> GetUserConfiguration<T>(string domainId, string userId, string context, ISerializer<T> serializer);

        void Reset();
    }

    /// <summary>
    /// The IConfigurationManager of the static ConfigurationManager (ConfigurationManager.Instance).
    /// </summary>
    public class ConfigurationManagerImpl : IConfigurationManager
    {
        public event EventHandler ResetCache;

        /// <summary>
        /// Internal, so only code in this assembly can raise the event. With no subscribers the
        /// null-conditional call does nothing.
        /// </summary>
        internal void OnResetCache()
        {
            ResetCache?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// True when the meta service is the core meta service (API version 5 and later); false
        /// while the API version has not been read yet (reading it calls the meta service).
        /// </summary>
        public bool UseCoreMetaService => ConfigurationManager.KnownApiVersion >= 5;

        public bool IsInitialized => ConfigurationManager.IsInitialized;

        public string ApplicationKey => ConfigurationManager.ApplicationKey;

        public string ApplicationDirectory => ConfigurationManager.ApplicationDirectory;

        public Uri MetaServiceUri
        {
            // Both getter and setter go straight to the static property, so setting it here
            // changes the URI for every user of ConfigurationManager.
            get => ConfigurationManager.MetaServiceUri;
            set => ConfigurationManager.MetaServiceUri = value;
        }

        public Uri MetaServiceLocal => ConfigurationManager.MetaServiceLocal;

        public IConfigurationDomain SystemDomain => ConfigurationManager.SystemDomain;

        public IConfigurationReader2 GetReader(string domainId) => ConfigurationManager.GetReader(domainId);

        public IConfigurationReader2 GetReader(string domainId, CultureInfo culture) => ConfigurationManager.GetReader(domainId, culture);

        /// <summary>
        /// The one-argument overload passes a null culture to the static method.
        /// </summary>
        public IConfigurationReader2 GetDomainReader(string domainId) => ConfigurationManager.GetDomainReader(domainId, null);

        public IConfigurationReader2 GetDomainReader(string domainId, CultureInfo culture) => ConfigurationManager.GetDomainReader(domainId, culture);

        public IConfigurationWriter GetWriter(string domainId) => new ConfigurationWriter(ConfigurationManager.GetDomain(domainId));

        public IConfigurationDomain GetDomain(string domainId) => ConfigurationManager.GetDomain(domainId);

        /// <summary>
        /// The static method's out parameter is the concrete ConfigurationDomain, and an out
        /// argument must match its type exactly. It therefore goes through a local and is assigned
        /// afterwards.
        /// </summary>
        public bool TryGetDomain(string domainId, out IConfigurationDomain domain)
        {
            ConfigurationDomain configurationDomain;
            bool found = ConfigurationManager.TryGetDomain(domainId, out configurationDomain);
            domain = configurationDomain;
            return found;
        }

        /// <summary>
        /// ToList enumerates at call time, so later changes to the static domain list do not show
        /// in the returned list.
        /// </summary>
        public IEnumerable<IConfigurationDomain> ListDomains() => ConfigurationManager.ListDomains().Cast<IConfigurationDomain>().ToList();

        public IUserConfigurationSerializerBase<T> GetUserConfiguration<T>(string domainId, string userId, string context, ISerializer<T> serializer)
        {
            // Nothing is cached. Each call returns a new store, and nothing is read until
            // Deserialize or TryDeserialize is called.
            return new UserConfiguration<T>(domainId, userId, context, serializer);
        }

        public void Reset() => ConfigurationManager.Reset();

        /// <summary>
        /// Values of a user, kept by the meta service per domain, user and application context,
        /// and turned into T by the given serializer. Under the file scheme nothing is kept:
        /// reads find nothing and writes report success.
        /// </summary>
        class UserConfiguration<T> : IUserConfigurationSerializerBase<T>
        {
            /// <summary>
            /// Domain, user and context are fixed at construction and sent with every request.
            /// </summary>
            readonly string _domainId;
            readonly string _userId;
            readonly string _context;
            readonly ISerializer<T> _serializer;

            public UserConfiguration(string domainId, string userId, string context, ISerializer<T> serializer)
            {
                _domainId = domainId;
                _userId = userId;
                _context = context;
                // Only the serializer is checked; domain, user and context may be null and are
                // passed on as they are.
                _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            }

            /// <summary>
            /// Ignores whether a value was found, so a missing value gives default(T), e.g. null
            /// for a class or 0 for int.
            /// </summary>
            public T Deserialize(string key)
            {
                T value;
                TryDeserialize(key, out value);
                return value;
            }

            public bool TryDeserialize(string key, out T deserializedObject)
            {
                string rawText = Read(key);
                // Null or empty text counts as not found. Otherwise the serializer converts the
                // text, and any exception it throws propagates.
                deserializedObject = string.IsNullOrEmpty(rawText) ? default(T) : _serializer.RawDeserialize(rawText);
                return !string.IsNullOrEmpty(rawText);
            }

            public bool Serialize(string key, T t)
            {
                // An empty key throws ApplicationException here before anything is serialized.
                UserConfigurationRequest request = CreateRequest(key);
                if (request == null)
                {
                    // File scheme: nothing is stored, yet the write reports success.
                    return true;
                }

                request.KeyValue = _serializer.RawSerialize(t);
                // Each write gets its own proxy, set up by the static manager before the call.
                ProviderWS service = CreateService();
                return service.WriteUserConfiguration(request);
            }

            string Read(string key)
            {
                UserConfigurationRequest request = CreateRequest(key);
                // Under the file scheme this gives string.Empty, which TryDeserialize treats as
                // not found. Otherwise it returns the reply's KeyValue text.
                return request == null ? string.Empty : CreateService().ReadUserConfiguration(request).KeyValue;
            }

            UserConfigurationRequest CreateRequest(string key)
            {
                // The key is checked before the file scheme, so an empty key throws even when
                // nothing would be sent.
                if (string.IsNullOrEmpty(key))
                {
                    throw new ApplicationException("Specified key is null or empty.");
                }

                if (ConfigurationManager.IsFileScheme)
                {
                    return null;
                }

                // The context is sent as ApplicationKey, so one user can keep the same key under
                // different contexts.
                return new UserConfigurationRequest
                {
                    Domain = _domainId,
                    Identity = _userId,
                    ApplicationKey = _context,
                    Key = key
                };
            }

            static ProviderWS CreateService()
            {
                ProviderWS service = new ProviderWS();
                // The static manager prepares the proxy before any read or write uses it.
                ConfigurationManager.InitializeClientProxy(service);
                return service;
            }
        }
    }
}

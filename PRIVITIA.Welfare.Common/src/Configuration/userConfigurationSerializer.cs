/*
 * Turns a typed object into XML text with XmlSerializer and back, and stores that text under a key
 * for the current user and domain. The base class captures identity and domain once at
 * construction. Serialize and Deserialize route through two virtual hooks that, in the base class,
 * store nothing: reads give empty text, so Deserialize yields default(T), and writes report true.
 * The derived class sends the hooks to the remote configuration service, unless the configuration
 * manager uses the file scheme, in which case it behaves like the base.
 */
using System;
using System.IO;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;

namespace PRIVITIA.Welfare.Common.Configuration {
    /// <summary>
    ///   A base class that allows serialization and deserialization of objects to a user configuration store.
    /// </summary>
    /// <typeparam name = "T">The class to be serialized / deserialized by this class</typeparam>
    /// <remarks>
    ///   Derive from this class and override ReadUserConfiguration and WriteUserConfiguration to use another configuration store.
    /// </remarks>
    public class UserConfigurationSerializerBase<T> {
        /// <summary>
        /// The ID of the current user
        /// </summary>
        private string m_identity;
        /// <summary>
        /// The ID of the current domain
        /// </summary>
        private string m_domain;
        /// <summary>
        /// Creates a new instance of the UserConfigurationSerializerBase class
        /// </summary>
        /// <param name="context">The current PRIVITIA.Welfare.Common.ExecutionContext</param>
        internal UserConfigurationSerializerBase(ExecutionContext context) {
            // A null context fails here, before any of its members are dereferenced.
            if (context == null) {
                throw new NullReferenceException("ExecutionContext is null.");
            }

            // Both values are copied once, so later changes to the context's principal or domain
            // are not seen by this instance.
            m_identity = context.CurrentPrincipal.Identity.Name;
            m_domain = context.CurrentDomain.DomainId;
        }

        /// <summary>
        /// The current user identity.
        /// </summary>
        /// <remarks>Throws an exception if the identity is not set.</remarks>
        public string Identity {
            // The check runs on every read rather than at construction, so an instance built with
            // an empty identity fails only when Serialize or a service call uses it.
            get {
                if (string.IsNullOrEmpty(m_identity))
                    throw new Exception("Identity is null or empty.");
                return m_identity;
            }

        }

        /// <summary>
        /// The current Domain.
        /// </summary>
        /// <remarks>Throws an exception if the domain is not set.</remarks>
        public string Domain {
            get {
                if (string.IsNullOrEmpty(m_domain))
                    throw new Exception("Domain is null or empty.");
                return m_domain;
            }

        }

        /// <summary>
        ///   Deserializes the specified key.
        /// </summary>
        /// <param name = "key">The key.</param>
        /// <returns></returns>
        public T Deserialize(string key) {

            // Text comes from the virtual read hook; in the base class that text is always empty,
            // so this returns default(T), which is null for reference types.
            return RawDeserialize(ReadUserConfiguration(key));
        }

        /// <summary>
        ///   Deserializes the specified raw text.
        /// </summary>
        /// <param name = "rawText">The raw text.</param>
        /// <returns></returns>
        public T RawDeserialize(string rawText) {
            // Null or empty text skips the serializer and returns default(T); text that is not
            // valid XML for T makes XmlSerializer.Deserialize throw.
            if (!string.IsNullOrEmpty(rawText)) {
                var xml = new XmlSerializer(typeof(T));
                var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(rawText));
                var streamReader = new StreamReader(memoryStream, Encoding.UTF8);
                return (T)xml.Deserialize(streamReader);
            }
            return default(T);
        }

        /// <summary>
        ///   Serializes the specified key.
        /// </summary>
        /// <param name = "key">The key.</param>
        /// <param name = "t">The t.</param>
        /// <returns></returns>
        public bool Serialize(string key, T t) {
            // Identity is evaluated first, so an empty identity throws even here. An exact,
            // case-sensitive match on "Anonymous" returns false without serializing or writing;
            // otherwise the result is whatever the write hook returns.
            return !Identity.Equals("Anonymous") && WriteUserConfiguration(key, RawSerialize(t));
        }

        /// <summary>
        ///   Serializes the specified t.
        /// </summary>
        /// <param name = "t">The t.</param>
        /// <returns></returns>
        public string RawSerialize(T t) {
            var xml = new XmlSerializer(typeof(T));
            var memoryStream = new MemoryStream();
            // Encoding.UTF8 makes the writer emit a byte order mark; the UTF-8 reader below
            // detects it and strips it from the returned text.
            var streamWriter = new StreamWriter(memoryStream, Encoding.UTF8);
            xml.Serialize(streamWriter, t);
            // Writing leaves the stream positioned at its end, so without rewinding, ReadToEnd
            // would return an empty string.
            memoryStream.Seek(0, SeekOrigin.Begin);

            return new StreamReader(memoryStream, Encoding.UTF8).ReadToEnd();
        }

        /// <summary>
        /// Reads the user configuration.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        protected virtual string ReadUserConfiguration(string key) {
            // Because this returns empty, Deserialize on the base class always produces
            // default(T).
            return string.Empty;
        }

        /// <summary>
        /// Writes the user configuration.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="rawText">The raw text.</param>
        /// <returns></returns>
        protected virtual bool WriteUserConfiguration(string key, string rawText) {
            // Because this returns true, Serialize on the base class reports success for any
            // non-anonymous user without storing anything.
            return true;
        }
    }

    public class UserConfigurationSerializer<T> : UserConfigurationSerializerBase<T> {
        internal UserConfigurationSerializer(ExecutionContext context)
            : base(context) { }

        protected override string ReadUserConfiguration(string key) {
            // The key is checked before the scheme test, so an empty key throws even under the
            // file scheme.
            if (string.IsNullOrEmpty(key)) {
                throw new ApplicationException("Specified key is null or empty.");
            }
            // Under the file scheme there is no remote store, so reads return empty text and
            // Deserialize yields default(T).
            if (ConfigurationManager.IsFileScheme)
                return string.Empty;
            else {
                // A new proxy is created per call and must be passed to InitializeClientProxy
                // before the service method is invoked.
                ProviderWS service = new ProviderWS();

                UserConfigurationRequest request = new UserConfigurationRequest();
                // Reading Domain and Identity here throws if either was captured empty.
                request.Domain = this.Domain;
                request.Identity = this.Identity;
                request.Key = key;
                request.ApplicationKey = ConfigurationManager.ApplicationKey;

                ConfigurationManager.InitializeClientProxy(service);

                UserConfigurationResponse response = service.ReadUserConfiguration(request);
            
                // The stored text is returned as it is; a null or empty value deserializes to
                // default(T).
                return response.KeyValue;
            }
        }

        protected override bool WriteUserConfiguration(string key, string rawText) {
            if (string.IsNullOrEmpty(key)) {
                throw new ApplicationException("Specified key is null or empty.");
            }
            // Writes under the file scheme are dropped and still report success.
            if (ConfigurationManager.IsFileScheme)
                return true;
            else {
                ProviderWS service = new ProviderWS();

                UserConfigurationRequest request = new UserConfigurationRequest();
                request.Domain = this.Domain;
                request.Identity = this.Identity;
                request.Key = key;
                request.ApplicationKey = ConfigurationManager.ApplicationKey;
                request.KeyValue = rawText;

                ConfigurationManager.InitializeClientProxy(service);

                // The service's boolean reply becomes the result of Serialize.
                return service.WriteUserConfiguration(request);
            }
        }
    }
}

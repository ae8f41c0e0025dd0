using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts
{
    /// <summary>
    /// The Token is just a data structure that keeps track of the properties in the PRIVITIA.Welfare Common Key Value standard.
    /// This token, when sent over the wire, must be encrypted!
    /// </summary>
    [DataContract(Namespace = Constants.XmlNamespaceV1)]
    [Serializable]
    public class Token : IExtensibleDataObject
    {
        /// <summary>
        /// TokenProperties, aka Token Properties, is a list of objects that are
        /// passed around to meet the needs of the application invoking the WFA.
        /// </summary>
        [DataMember]
        private Dictionary<string, string> m_properties;

        /// <summary>
        /// This policy context is the IdentityKey that's used to verify
        /// the user against a database, or locate the system logged
        /// on user.  The IdentityKey will change based on the way the
        /// system is being set up.
        /// </summary>
        [DataMember]
        private string m_identityKey;

        /// <summary>
        /// Roles are simple strings that identify a role that the user has been assigned.
        /// </summary>
        [DataMember]
        private List<string> m_roles;

        /// <summary>
        /// Stores the list of properties that are stored in the token.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> Properties { get { return m_properties; } }

        /// <summary>
        /// This policy context is the IdentityKey that's used to verify
        /// the user against a database, or locate the system logged
        /// on user.  The IdentityKey will change based on the way the
        /// system is being set up.
        /// </summary>
        public string IdentityKey { get { return m_identityKey; } }

        /// <summary>
        /// Roles are simple strings that identify a role that the user has been assigned.
        /// </summary>
        public List<string> Roles { get { return m_roles; } }

        /// <summary>
        /// Creates a brand-new instance of the Null Token.
        /// </summary>
        /// <returns></returns>
        public static Token CreateNullToken()
        {
            return new Token();
        }

        /// <summary>
        /// Prevents the default constructor from being used.
        /// </summary>
        private Token()
            : this(new Dictionary<string, string>())
        {
        }

        public Token(Dictionary<string, string> properties)
            : this(properties, string.Empty)
        {
        }

        public Token(Dictionary<string, string> properties, string identityKey)
            : this(properties, identityKey, new List<string>())
        {
        }

        /// <summary>
        /// Creates a token from its properties, identity key and roles.
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="identityKey"></param>
        /// <param name="roles"></param>
        public Token(Dictionary<string, string> properties, string identityKey, List<string> roles)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties", "Argument can't be null.");
            }

            if (identityKey == null)
            {
                throw new ArgumentNullException("identityKey", "Argument can't be null.");
            }

            if (roles == null)
            {
                throw new ArgumentNullException("roles", "Argument can't be null.");
            }

            m_properties = properties;
            m_identityKey = identityKey;
            m_roles = roles;
        }

        /// <summary>
        /// This method returns true if all of the properties in this instance's
        /// token are empty.  This works because we're guaranteeing that a
        /// non-null instance of a Token cannot have null lists.
        /// </summary>
        /// <returns></returns>
        public bool IsNull()
        {
            return m_properties.Count == 0 &&
                m_identityKey == string.Empty &&
                m_roles.Count == 0;
        }

        #region IExtensibleDataObject Members

        public ExtensionDataObject ExtensionData { get; set; }

        #endregion
    }
}

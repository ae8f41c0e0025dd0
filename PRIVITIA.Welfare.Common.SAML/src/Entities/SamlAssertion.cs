/*
 * Wraps one deserialized SAML assertion and reads identity data from it. GetUserInfo searches the
 * first AttributeStatement, first by FriendlyName and then by Name. Only for the configured
 * PersonId attribute does it fall back to the Subject's NameID. A value containing '=' is then
 * passed to X509Helper for its serialNumber property. NameId caches the first NameID found,
 * SessionIndex and TryGetAuthenticationType read the first AuthnStatement, and problems are
 * reported to the injected log.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using SAML2.Assertions;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Security;

namespace PRIVITIA.Welfare.Common.SAML.Entities
{
    public class SamlAssertion : ISamlAssertion
    {
        private readonly AssertionType _assertion;
        private readonly ISysLogBase _log;
        /// <summary>
        /// Set by the NameId getter; it stays null while no NameID exists, so the search repeats on
        /// each call.
        /// </summary>
        private NameIDType _nameId;
        private readonly SamlUserResponseAttributes _samlUserResponseAttributes;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="assertion">Saml Assertion</param>
        /// <param name="log">Log to which possible exception handler will record</param>
        /// <param name="samlUserResponseAttributes">What attribute's names the specific IdP uses to denote various pieces of information in its SAML response</param>
        public SamlAssertion(AssertionType assertion, ISysLogBase log, SamlUserResponseAttributes samlUserResponseAttributes)
        {
            _assertion = assertion;
            _log = log;
            // A null argument is replaced by a default instance, so the PersonId comparison in
            // GetUserInfo always has an object to read.
            _samlUserResponseAttributes = samlUserResponseAttributes ?? new SamlUserResponseAttributes();
        }

        /// <summary>
        /// Gets the specified user info from a SAML attribute
        /// </summary>
        /// <param name="attributeFriendlyName">Attribute friendly name to find</param>
        /// <returns>Found attribute</returns>
        /// <exception cref="SamlAttributeNotFoundException"></exception>
        public string GetUserInfo(string attributeFriendlyName)
        {
            string result;
            try
            {
                // --------------------------------------------------------
                // First: Try to read from AttributeStatement (Primary)
                // --------------------------------------------------------
                result = GetUserInfoFromAttributeStatement(attributeFriendlyName);
            }
            catch (SamlAttributeNotFoundException)
            {
                // --------------------------------------------------------
                // Fallback: Try to read from Subject if PersonId is missing
                // --------------------------------------------------------
                if (attributeFriendlyName == _samlUserResponseAttributes.PersonId)
                {
                    // Reached only when the attribute lookup failed and the requested name equals
                    // the configured PersonId. Null here means there is no NameID, or the first
                    // NameID has no value.
                    result = GetUserInfoFromSubject();
                    if (result == null)
                    {
                        _log.ReportError("No NameIDType attribute found.");
                        throw new SamlAttributeNotFoundException("No NameIDType attribute found in subject");
                    }
                }
                else
                {
                    // If it's not the specific "PersonId" attribute, we cannot fall back.
                    // Re-throw to preserve original strictness for other attributes.
                    throw;
                }
            }

            // A serialized value holds the number in its serialNumber property
            if (result.IndexOf('=') >= 0)
            {
                // Any '=' in the value, even inside a plain identifier, sends the whole string
                // here instead of returning it unchanged.
                return X509Helper.GetSubjectProperty("serialNumber", result);
            }
            return result;
        }

        /// <summary>
        /// Looks only at the first NameID in Subject.Items. If that NameID's value is null, the
        /// loop stops without checking later ones, logs an error and returns null, just as it does
        /// when no NameID exists.
        /// </summary>
        public string GetUserInfoFromSubject() {
            foreach (var item in _assertion.Subject.Items) {
                if (item.GetType() != typeof(NameIDType)) { continue; }
                var ni = item as NameIDType;
                if (ni?.Value == null) {
                    break;
                }
                return ni.Value;
            }
            _log.ReportError("No NameIDType attribute found.");
            return null;
        }

        public NameIDType NameId
        {
            get
            {
                if (_nameId != null)
                    return _nameId;
                foreach (var item in _assertion.Subject.Items)
                {
                    // Overwritten for every item, so after a loop with no NameIDType the field
                    // ends null rather than holding a stale value.
                    _nameId = item as NameIDType;
                    if (_nameId != null)
                        break;
                }
                return _nameId;
            }
        }

        /// <summary>
        /// Gives an empty string, never null, when there is no AuthnStatement or it has no
        /// SessionIndex.
        /// </summary>
        public string SessionIndex => _assertion.Items.FirstOrDefault(i => i is AuthnStatementType) is AuthnStatementType statementType
            ? statementType.SessionIndex ?? string.Empty
            : string.Empty;

        private string GetUserInfoFromAttributeStatement(string attributeFriendlyName)
        {
            // Only the first AttributeStatement is searched; attributes in any later statement are
            // never found.
            AttributeStatementType type = _assertion.Items.OfType<AttributeStatementType>().FirstOrDefault();
            if (type?.Items == null)
            {
                var msg = "No AttributeStatement or no Items in AttributeStatement found when looking for friendlyname "+ attributeFriendlyName + ".";
                _log.ReportDebug(msg);
                throw new SamlAttributeNotFoundException(msg);
            }

            var attributes = type.Items.OfType<AttributeType>().ToArray();
            var attribute = attributes.FirstOrDefault(value => value.FriendlyName == attributeFriendlyName);

            // When the first FriendlyName match is missing or has no values, the lookup retries
            // against Name. For example, a caller that passes an attribute's Name instead of its
            // FriendlyName still finds it.
            if (attribute?.AttributeValue == null || attribute.AttributeValue.Length == 0)
            {
                attribute = attributes.FirstOrDefault(value => value.Name == attributeFriendlyName);
            }

            string result = null;
            if (attribute?.AttributeValue != null && attribute.AttributeValue.Length != 0)
            {
                // Only the first value is read. If it arrived as raw XML nodes, the first text
                // node is used. An empty array, or one with no text node, leaves the result null
                // and ends in the exception below.
                XmlNode[] nodeArray = attribute.AttributeValue[0] as XmlNode[];
                if (nodeArray == null)
                {
                    result = attribute.AttributeValue[0].ToString();
                }
                else if (nodeArray.Length != 0)
                {
                    result = nodeArray.FirstOrDefault(x => x.NodeType == XmlNodeType.Text)?.Value;
                }
            }

            // The same exception covers a missing attribute and an unreadable value; GetUserInfo
            // relies on this type to decide on the Subject fallback.
            if (result == null)
            {
                var msg = "No attribute with friendlyname "+ attributeFriendlyName + " found.";
                _log.ReportDebug(msg);
                throw new SamlAttributeNotFoundException(msg);
            }

            return result;
        }

        public bool TryGetAuthenticationType(out string authenticationType)
        {
            try
            {
                // Matches only the exact AuthnStatementType, and only the first such statement, so
                // a subclass instance is ignored here, whereas SessionIndex accepts one through
                // its is check.
                var statement = _assertion.Items.FirstOrDefault(i => i.GetType() == typeof(AuthnStatementType));
                if (statement == null)
                {
                    authenticationType = null;
                    return false;
                }

                var authStatment = (AuthnStatementType)statement;

                // Only the first AuthnContext item is reported, as its ToString text; a missing or
                // empty item list returns false.
                if (authStatment.AuthnContext?.Items != null && authStatment.AuthnContext.Items.Length > 0)
                {
                    // The first one is the one the specifies the type of certificate used
                    authenticationType = authStatment.AuthnContext.Items[0].ToString();
                    return true;
                }

                authenticationType = null;
                return false;
            }
            catch (Exception e)
            {
                _log.ReportError(e.Message, e);
                authenticationType = null;
                return false;
            }
        }


    }
}

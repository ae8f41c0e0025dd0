/*
 * Normalizes a received SAML authentication context class reference into one of a fixed set of
 * canonical URI strings and exposes it in two forms. The constructor stores the logger and then
 * passes the raw string through the private Value setter. The setter matches the string
 * case-insensitively against the known URIs and stores the canonical spelling. Blank or
 * unrecognized input is replaced by the Unspecified class and logged. MetaKeyValue derives a
 * second form of the stored value by rewriting its version segment, and the value cannot change
 * after construction because the setter is private.
 */
using PRIVITIA.Welfare.Common.Diagnostics;

namespace PRIVITIA.Welfare.Common.SAML.Entities
{
    /// <summary>
    /// Wraps one context class reference; once built, Value is never null or blank, since every
    /// path through the setter assigns one of the known URIs.
    /// </summary>
    public class SamlAuthnContextClassRef
    {
        /// <summary>
        /// Used only by the Value setter on its blank and unrecognized paths, so it has to be
        /// assigned before Value is first set.
        /// </summary>
        private readonly ISysLogBase _log;
        /// <summary>
        /// Backing field holding the canonical spelling chosen by the setter, not the caller's own
        /// string.
        /// </summary>
        private string _value;

        /// <summary>
        /// Known class references; each getter returns the same literal, and the setter both
        /// compares against it and stores it, so the casing written here is the casing callers see
        /// in Value.
        /// </summary>
        private string AuthnCtxInternetProtocol => "urn:oasis:names:tc:SAML:2.0:ac:classes:InternetProtocol";
        private string AuthnCtxInternetProtocolPassword => "urn:oasis:names:tc:SAML:2.0:ac:classes:InternetProtocolPassword";
        private string AuthnCtxKerberos => "urn:oasis:names:tc:SAML:2.0:ac:classes:Kerberos";
        private string AuthnCtxMobileOneFactorUnregistered => "urn:oasis:names:tc:SAML:2.0:ac:classes:MobileOneFactorUnregistered";
        private string AuthnCtxMobileOneFactorContract => "urn:oasis:names:tc:SAML:2.0:ac:classes:MobileOneFactorContract";
        private string AuthnCtxMobileTwoFactorUnregistered => "urn:oasis:names:tc:SAML:2.0:ac:classes:MobileTwoFactorUnregistered";
        private string AuthnCtxMobileTwoFactorContract => "urn:oasis:names:tc:SAML:2.0:ac:classes:MobileTwoFactorContract";
        private string AuthnCtxPassword => "urn:oasis:names:tc:SAML:2.0:ac:classes:Password";
        private string AuthnCtxPasswordProtectedTransport => "urn:oasis:names:tc:SAML:2.0:ac:classes:PasswordProtectedTransport";
        private string AuthnCtxPreviousSession => "urn:oasis:names:tc:SAML:2.0:ac:classes:PreviousSession";
        private string AuthnCtxX509 => "urn:oasis:names:tc:SAML:2.0:ac:classes:X509";
        private string AuthnCtxPGP => "urn:oasis:names:tc:SAML:2.0:ac:classes:PGP";
        private string AuthnCtxSPKI => "urn:oasis:names:tc:SAML:2.0:ac:classes:SPKI";
        private string AuthnCtxXMLDSig => "urn:oasis:names:tc:SAML:2.0:ac:classes:XMLDSig";
        private string AuthnCtxSmartcard => "urn:oasis:names:tc:SAML:2.0:ac:classes:Smartcard";
        private string AuthnCtxSmartcardPKI => "urn:oasis:names:tc:SAML:2.0:ac:classes:SmartcardPKI";
        private string AuthnCtxSoftwarePKI => "urn:oasis:names:tc:SAML:2.0:ac:classes:SoftwarePKI";
        private string AuthnCtxTelephony => "urn:oasis:names:tc:SAML:2.0:ac:classes:Telephony";
        private string AuthnCtxNomadTelephony => "urn:oasis:names:tc:SAML:2.0:ac:classes:NomadTelephony";
        private string AuthnCtxPersonalTelephony => "urn:oasis:names:tc:SAML:2.0:ac:classes:PersonalTelephony";
        private string AuthnCtxAuthenticatedTelephony => "urn:oasis:names:tc:SAML:2.0:ac:classes:AuthenticatedTelephony";
        private string AuthnCtxSecureRemotePassword => "urn:oasis:names:tc:SAML:2.0:ac:classes:SecureRemotePassword";
        private string AuthnCtxTLSClient => "urn:oasis:names:tc:SAML:2.0:ac:classes:TLSClient";
        private string AuthnCtxTimeSyncToken => "urn:oasis:names:tc:SAML:2.0:ac:classes:TimeSyncToken";
        /// <summary>
        /// Also the fallback for blank or unrecognized input, so a received Unspecified and a
        /// rejected value look the same in Value.
        /// </summary>
        private string AuthnCtxUnspecified => "urn:oasis:names:tc:SAML:2.0:ac:classes:Unspecified";
        /// <summary>
        /// The only entry outside the urn:oasis namespace; it contains no SAML:2.0 segment, so
        /// MetaKeyValue returns it unchanged.
        /// </summary>
        private string AuthnCtxWindows => "urn:federation:authentication:windows";

        public SamlAuthnContextClassRef(string str, ISysLogBase log)
        {
            // Must come before the Value assignment, because the setter may log through _log on
            // its fallback paths.
            _log = log;
            Value = str;
        }

        /// <summary>
        /// Canonical class reference URI, settable only from the constructor.
        /// </summary>
        public string Value
        {
            get => _value;
            private set
            {
                // Null, empty and whitespace-only input all fall back to Unspecified with a
                // debug-level log, and return before the switch so that Equals is never called on
                // a null string.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _log.ReportDebug("Cannot interpret received ContextClassRef because it's null or whitespace, setting it to (" + AuthnCtxUnspecified + ")");
                    _value = AuthnCtxUnspecified;
                    return;
                }

                // Each case compares the input to one known URI, ignoring case under the invariant
                // culture, and stores the constant rather than the input, so
                // URN:OASIS:NAMES:TC:SAML:2.0:AC:CLASSES:PASSWORD becomes
                // urn:oasis:names:tc:SAML:2.0:ac:classes:Password. Cases are tested top to bottom
                // and the first match wins; the URIs differ even ignoring case, so their order
                // does not change the result. Surrounding whitespace is not trimmed, so a known
                // URI with a trailing space reaches the default case.
                switch (value)
                {
                    case var _ when value.Equals(AuthnCtxInternetProtocol, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxInternetProtocol;
                        return;
                    case var _ when value.Equals(AuthnCtxInternetProtocolPassword, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxInternetProtocolPassword;
                        return;
                    case var _ when value.Equals(AuthnCtxKerberos, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxKerberos;
                        return;
                    case var _ when value.Equals(AuthnCtxMobileOneFactorUnregistered, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxMobileOneFactorUnregistered;
                        return;
                    case var _ when value.Equals(AuthnCtxMobileOneFactorContract, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxMobileOneFactorContract;
                        return;
                    case var _ when value.Equals(AuthnCtxMobileTwoFactorUnregistered, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxMobileTwoFactorUnregistered;
                        return;
                    case var _ when value.Equals(AuthnCtxMobileTwoFactorContract, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxMobileTwoFactorContract;
                        return;
                    case var _ when value.Equals(AuthnCtxPassword, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxPassword;
                        return;
                    case var _ when value.Equals(AuthnCtxPasswordProtectedTransport, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxPasswordProtectedTransport;
                        return;
                    case var _ when value.Equals(AuthnCtxPreviousSession, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxPreviousSession;
                        return;
                    case var _ when value.Equals(AuthnCtxX509, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxX509;
                        return;
                    case var _ when value.Equals(AuthnCtxPGP, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxPGP;
                        return;
                    case var _ when value.Equals(AuthnCtxSPKI, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxSPKI;
                        return;
                    case var _ when value.Equals(AuthnCtxXMLDSig, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxXMLDSig;
                        return;
                    case var _ when value.Equals(AuthnCtxSmartcard, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxSmartcard;
                        return;
                    case var _ when value.Equals(AuthnCtxSmartcardPKI, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxSmartcardPKI;
                        return;
                    case var _ when value.Equals(AuthnCtxSoftwarePKI, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxSoftwarePKI;
                        return;
                    case var _ when value.Equals(AuthnCtxTelephony, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxTelephony;
                        return;
                    case var _ when value.Equals(AuthnCtxNomadTelephony, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxNomadTelephony;
                        return;
                    case var _ when value.Equals(AuthnCtxPersonalTelephony, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxPersonalTelephony;
                        return;
                    case var _ when value.Equals(AuthnCtxAuthenticatedTelephony, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxAuthenticatedTelephony;
                        return;
                    case var _ when value.Equals(AuthnCtxSecureRemotePassword, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxSecureRemotePassword;
                        return;
                    case var _ when value.Equals(AuthnCtxTLSClient, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxTLSClient;
                        return;
                    case var _ when value.Equals(AuthnCtxTimeSyncToken, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxTimeSyncToken;
                        return;
                    // A received Unspecified is matched explicitly, so it is stored without the
                    // notice that the default case logs.
                    case var _ when value.Equals(AuthnCtxUnspecified, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxUnspecified;
                        return;
                    case var _ when value.Equals(AuthnCtxWindows, System.StringComparison.InvariantCultureIgnoreCase):
                        _value = AuthnCtxWindows;
                        return;
                    // Anything else is logged at notice level, with the raw input in the message,
                    // and replaced with Unspecified rather than rejected, so unknown input does
                    // not throw here.
                    default:
                        _log.ReportNotice("Cannot interpret received ContextClassRef (" + value + "), setting it to (" + AuthnCtxUnspecified + ")");
                        _value = AuthnCtxUnspecified;
                        return;
                }
            }
        }

        /// <summary>
        /// Rewrites the version segment with an underscore:
        /// urn:oasis:names:tc:SAML:2.0:ac:classes:X509 gives
        /// urn:oasis:names:tc:SAML:2_0:ac:classes:X509. string.Replace is ordinal and
        /// case-sensitive, which works because Value always holds the canonical uppercase SAML
        /// spelling, and it replaces every occurrence.
        /// </summary>
        public string MetaKeyValue => Value.Replace("SAML:2.0", "SAML:2_0");
    }
}

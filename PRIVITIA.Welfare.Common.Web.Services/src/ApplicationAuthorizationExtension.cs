/*
 * Guards SOAP web methods: a method marked with ApplicationAuthorizationExtensionAttribute gets
 * this extension, which, once the request is deserialized, looks for an
 * ApplicationAuthorizationHeader and hands its key, nonce and time stamp to the authorization
 * provider together with the attribute's Context. The attribute itself is returned as the
 * initializer and stored per instance by Initialize, which is how Context reaches ProcessMessage.
 * The remaining classes are plain holders for role lists and principal details.
 */
using System;
using System.Security;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

using PRIVITIA.Welfare.Common.Security;

namespace PRIVITIA.Welfare.Common.Web.Services
{
    public class ApplicationAuthorizationExtension : SoapExtension
    {
        private ApplicationAuthorizationExtensionAttribute m_attribute;

        public override object GetInitializer(LogicalMethodInfo methodInfo, SoapExtensionAttribute attribute)
        {
            // ASP.NET caches this per method and passes it to Initialize, so every call of the
            // method sees the Context that was set on its attribute.
            return attribute;
        }

        public override void Initialize(object initializer)
        {
            m_attribute = (ApplicationAuthorizationExtensionAttribute)initializer;
        }

        public override void ProcessMessage(SoapMessage message)
        {
            if (message.Stage != SoapMessageStage.AfterDeserialize)
                // We are only interessted in the deserialized headers 
                return;

            ApplicationAuthorizationHeader callerAuthorizationHeader = null;

            ApplicationAuthorizationProvider authorizationProvider = new ApplicationAuthorizationProvider();

            // Search for the authorization header
            foreach (SoapHeader header in message.Headers)
            {
                // The type must match exactly, so a header class derived from
                // ApplicationAuthorizationHeader is not found; if several match, the first one
                // wins.
                if (header.GetType() == typeof(ApplicationAuthorizationHeader))
                {
                    callerAuthorizationHeader = (ApplicationAuthorizationHeader)header;
                    break;
                }
            }

            // A call without the header is rejected before the web method runs; with one, whether
            // the call goes on is decided inside AuthenticateKey.
            if (callerAuthorizationHeader == null)
                throw new SecurityException("Access denied");
            else
                authorizationProvider.AuthenticateKey(m_attribute.Context, callerAuthorizationHeader.Key, callerAuthorizationHeader.Nonce, callerAuthorizationHeader.TimeStamp);
        }

        /// <summary>
        /// Only the per-method overload above supplies an initializer; registration for a whole
        /// service type yields null here.
        /// </summary>
        public override object GetInitializer(Type WebServiceType)
        {
            return null;
        }
    }

    /// <summary>
    /// Marks a web method for the check; Priority orders this extension among other SOAP extensions
    /// and is 0 unless set, and Context is passed to AuthenticateKey as given.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Method)]
    public class ApplicationAuthorizationExtensionAttribute : SoapExtensionAttribute
    {
        private int m_priority;

        public override Type ExtensionType
        {
            get { return typeof(ApplicationAuthorizationExtension); }
        }

        public override int Priority
        {
            get { return m_priority; }
            set { m_priority = value; }
        }

        public string Context { get; set; }
    }


    public class ApplicationAuthorizationHeader : SoapHeader
    {
        public string Key { get; set; }

        public string Nonce { get; set; }

        public string TimeStamp { get; set; }
    }

    public class UserRolesContainer
    {

        private System.Collections.Generic.List<string> m_userRoles;

        public System.Collections.Generic.List<string> UserRoles
        {
            get { return m_userRoles; }
            set { m_userRoles = value; }
        }
    }

    public class PrincipalInformation
    {
        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        public string UserId
        {
            get { return m_userId; }
            set { m_userId = value; }
        }

        /// <summary>
        /// Gets or sets the person id of the user.
        /// </summary>
        public string PersonId
        {
            get { return m_personId; }
            set { m_personId = value; }
        }


        /// <summary>
        /// Gets or sets the actor.
        /// </summary>
        public string Actor
        {
            get { return m_actor; }
            set { m_actor = value; }
        }

        /// <summary>
        /// The fields start as empty strings rather than null, so an unset value reads back as an
        /// empty string.
        /// </summary>
        private string m_userId = string.Empty;
        private string m_personId = string.Empty;
        private string m_actor = string.Empty;
    }
}

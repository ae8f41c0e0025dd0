/*
 * Supplies the WebService base class that adds a GetSupportVersion web method to every service
 * deriving from it; AuthorizationService and DiagnosticService resolve their WebService base to
 * this class because it sits in their namespace. The method delegates to the overridable
 * OnGetSupportVersion, whose default answer is an empty array, not null.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Web.Services;

namespace PRIVITIA.Welfare.Common.Web.Services
{
    [SerializableAttribute()]
    public class GetSupportedVersionResponse
    {
        private SupportedVersionType[] m_supportedVersionField;

        /// <summary>
        /// Each array entry is written as a SupportedVersions element, and IsNullable = false means
        /// null entries are left out rather than written as nil.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("SupportedVersions", IsNullable = false)]
        public SupportedVersionType[] SupportedVersions
        {
            get
            {
                return m_supportedVersionField;
            }
            set
            {
                m_supportedVersionField = value;
            }
        }
    }

    public class SupportedVersionType
    {
        public string Version
        {
            get { return m_Version; }
            set { m_Version = value; }
        }

        private string m_Version = string.Empty;
    }

    /// <summary>
    /// WebService BaseClass that provides the
    /// GetSupportVersion() method
    /// </summary>
    public class WebService : System.Web.Services.WebService
    {
        [WebMethod]
        public GetSupportedVersionResponse GetSupportVersion()
        {
            return this.OnGetSupportVersion();
        }

        public virtual GetSupportedVersionResponse OnGetSupportVersion()
        {
            SupportedVersionType[] supportVersion = new SupportedVersionType[0];
            return new GetSupportedVersionResponse() { SupportedVersions = supportVersion };
        }
    }
}

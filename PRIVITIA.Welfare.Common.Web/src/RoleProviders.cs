/*
 * Data classes for the authorization configuration section. XML serialization maps a
 * RoleProviderList element of RoleProvider items onto RoleProviderConfiguration. Each item gives a
 * provider URI and an active flag, which AuthorizationModuleHandler reads when it loads roles or
 * runs diagnostics.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Xsl;

using System.Security.Principal;
using System.Xml.XPath;

using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Common.Configuration;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common.Security;
using System.Web.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;

internal class RoleProviderConfiguration
{
    private List<RoleProvider> m_roleProviderList = new List<RoleProvider>();
    [System.Xml.Serialization.XmlArray("RoleProviderList")]
    [System.Xml.Serialization.XmlArrayItem("RoleProvider",
      typeof(RoleProvider))]
    public List<RoleProvider> RoleProviderList
    {
        get
        { return m_roleProviderList; }
        set { m_roleProviderList = value; }
    }

}

public class RoleProvider
{
    private bool m_Active;
    /// <summary>
    /// Inactive providers stay in the list and are reported by diagnostics, but they are never
    /// asked for roles.
    /// </summary>
    public bool Active
    {
        get
        {
            return m_Active;
        }
        set
        {
            m_Active = value;
        }
    }
    private string m_Uri = string.Empty;

    public string Uri
    {
        get { return m_Uri; }
        set { m_Uri = value; }
    }
}

using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// Reads domains and the API version from a meta service (ConfigurationClient).
    /// </summary>
    internal interface IConfigurationClient
    {
        List<ConfigurationDomain> ReadDomains(int apiVersion, Uri serviceUrl);

        int ReadApiVersion(Uri metaServiceUri);

        bool IsFileOrResource(string scheme);
    }
}

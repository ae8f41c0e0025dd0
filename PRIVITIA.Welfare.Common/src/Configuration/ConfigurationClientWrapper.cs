/*
 * Exposes the static ConfigurationClient through the IConfigurationClient interface, forwarding
 * each call unchanged with the same arguments.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Configuration
{
	internal class ConfigurationClientWrapper: IConfigurationClient
	{

		/// <summary>
		/// An apiVersion of 4 or below lists domains through the V1 contract; anything higher, such
		/// as 5, uses the V3 contract.
		/// </summary>
		public List<ConfigurationDomain> ReadDomains(int apiVersion, Uri serviceUrl)
		{
			return ConfigurationClient.ReadDomains(apiVersion, serviceUrl);
		}

		public int ReadApiVersion(Uri metaServiceUri)
		{
			return ConfigurationClient.ReadApiVersion(metaServiceUri);
		}

		public bool IsFileOrResource(string scheme)
		{
			return ConfigurationClient.IsFileOrResource(scheme);
		}
	}
}

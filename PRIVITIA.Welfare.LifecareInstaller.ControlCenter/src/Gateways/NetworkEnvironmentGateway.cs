/*
 * Lists network environments from configuration. Each item under "Houston.Environment.Hosts"
 * becomes a NetworkEnvironment whose Id is the item name. Its Name and Role come from the
 * "Houston.Environment.Hosts.<name>.Name" and ".Role" keys. Items that have no
 * "Houston.Environment.Hosts.<name>" key of their own are dropped from the result.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.ServiceModel;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    class NetworkEnvironmentGateway : IEnvironmentGateway
    {
        private const string AccessDomainId = "Houston";

        private readonly string _userId;
        private readonly IConfigurationReader2 _reader;

        public NetworkEnvironmentGateway(string userId, IConfigurationReader2 reader)
        {
            _userId = userId;
            _reader = reader;
        }

        public IEnumerable<NetworkEnvironment> ListEnvironmentNetworks()
        {
            if (_reader == null)
                throw new InvalidOperationException("Reader is not set");

            var key = "Houston.Environment.Hosts";
            // A missing list key gives an empty sequence rather than an error.
            if (!_reader.ContainsKey(key))
                return Enumerable.Empty<NetworkEnvironment>();

            // The Select is deferred, so the reader is queried when the caller enumerates the
            // result, not when this method returns.
            return _reader[key].Select(Map).Where(env => env != null);
        }
        
        private NetworkEnvironment Map(IConfigurationItem item)
        {
            var header = string.Format("Houston.Environment.Hosts.{0}", item.Name);
            if (_reader.ContainsKey(header))
            {
                string fullName;
                _reader.TryGetString(string.Format("{0}.Name", header), out fullName);

                // If the role cannot be read, it becomes an empty string below, while Name is
                // passed through as read.
                string role;
                _reader.TryGetString(string.Format("{0}.Role", header, item.Name), out role);
                
                var nameParts = StripCountryFromName(item.Name).Split(new[] {'_'}, 2);

                return new NetworkEnvironment
                {
                    Id = item.Name,
                    Name = fullName,
                    Role = role ?? string.Empty
                };         
            }
            return null;
        }

        /// <summary>
        /// Strips the prefix only for "SE_", "FI_" and "NO_", ignoring case. For example, "fi_Test"
        /// becomes "Test", while "DK_Test" is returned unchanged.
        /// </summary>
        private static string StripCountryFromName(string name)
        {
            // Names of environments starts with country code
            // from Windows application configuration, hence
            // the str manipulation
            if (name.StartsWith("SE_", StringComparison.InvariantCultureIgnoreCase)
                || name.StartsWith("FI_", StringComparison.InvariantCultureIgnoreCase)
                || name.StartsWith("NO_", StringComparison.InvariantCultureIgnoreCase))
            {
                return name.Substring(3);
            }

            return name;
        }

        /// <summary>
        /// Reads "Common.FeatureConfiguration.&lt;id&gt;.Address" as a Uri and gives null when it
        /// cannot be read.
        /// </summary>
        private Uri GetServiceUri(string EnvId)
        {
            Uri uri;
            var key = string.Format("Common.FeatureConfiguration.{0}.Address", EnvId);
            if (!_reader.TryReadUri(key, out uri))
            {
                return null;
            }
            return uri;
        }
    }
}

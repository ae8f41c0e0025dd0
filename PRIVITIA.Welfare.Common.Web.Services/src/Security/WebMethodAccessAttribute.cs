/*
 * Builds the allow and deny network lists that WebMethodAccessPermission checks against web method
 * callers. Each setter resolves its input at the moment it runs. AppSettings makes Allow and Deny
 * treat their value as an appSettings key. A non-empty MetaKey makes Allow ignore its value and
 * use a configured network list plus this host's IPv4 and IPv6 unicast addresses. So AppSettings
 * and MetaKey only affect Allow or Deny values assigned after them. CreatePermission hands the two
 * resolved lists to the permission.
 */
using System.Configuration;
using System.Linq;
using System.Security.Permissions;
using PRIVITIA.Welfare.Common.Net;

namespace PRIVITIA.Welfare.Common.Web.Services.Security
{
    public sealed class WebMethodAccessAttribute : CodeAccessSecurityAttribute
    {
        private string _metaKey;
        private bool _useAppSettings;
        private NetworkSegments _allow;
        private NetworkSegments _deny;

        public WebMethodAccessAttribute(SecurityAction action)
            : base(action)
        {
            // An empty key sends UpdateAllow to the value it is given, and both lists start empty
            // so CreatePermission works even if Allow or Deny is never set.
            _metaKey = string.Empty;
            _allow = new NetworkSegments();
            _deny = new NetworkSegments();
        }

        public bool AppSettings
        {
            get { return _useAppSettings; }
            set { _useAppSettings = value; }
        }

        /// <summary>
        /// If specified, the allowed networks will be read from the meta data option with this name.
        /// </summary>
        public string MetaKey
        {
            get { return _metaKey; }
            set 
            { 
                _metaKey = value;
                // Re-resolves the allow list under the new key; when the key is non-empty and
                // AppSettings is off, the current list text passed here is not used.
                UpdateAllow(Allow);
            }
        }

        public string Allow
        {
            get { return _allow.ToString(); }
            set { UpdateAllow(value); }
        }

        private void UpdateAllow(string value)
        {
            if (_useAppSettings)
            {
                // With AppSettings on, value is an appSettings key and the text stored under it
                // becomes the list.
                _allow = new NetworkSegments(ConfigurationManager.AppSettings[value]); 
            }
            else if (_metaKey.Length > 0)
            {
                PRIVITIA.Welfare.Common.Configuration.ConfigurationReader reader = PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.SystemDomain.GetReader();
                string networks;

                if (reader.TryGetString(_metaKey, out networks))
                {
                    // Example: configured networks "A,B" and host addresses "C,D" give the list
                    // "A,B,C,D"; when the key is absent only "C,D" is used.
                    _allow = new NetworkSegments(string.Format("{0},{1}", networks, ReadIPGlobalProperties()));
                }
                else
                {
                    _allow = new NetworkSegments(ReadIPGlobalProperties());
                }

            }
            else
            {
                _allow = new NetworkSegments(value);
            }
        }

        public string Deny
        {
            get { return _deny.ToString(); }
            set { UpdateDeny(value); }
        }

        private void UpdateDeny(string value)
        {
            if (_useAppSettings)
            {
                _deny = new NetworkSegments(ConfigurationManager.AppSettings[value]); 
            }
            else
            {
                _deny = new NetworkSegments(value);
            }
        }

        public override System.Security.IPermission CreatePermission()
        {
            return new WebMethodAccessPermission(_allow, _deny);
        }

        private static string ReadIPGlobalProperties()
        {
            var properties = new PRIVITIA.Welfare.Common.OS.IPGlobalProperties();
            var unicastProps = properties.GetUnicastAddresses();
            var addresses = from a in unicastProps select a.Address;
            // Keeps only IPv4 and IPv6 addresses and joins them with commas in the order they were
            // returned.
            var ipAddresses = from a in addresses where a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork || a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 select a;

            return string.Join(",", ipAddresses);
        }
    }
}

/*
 * Builds access-address entries from configuration. For each item under "Public.Address" it reads
 * an intranet base, a web base and an identity-provider redirect host, and returns them as
 * AccessDnsService objects, dropping items for which Map returns null. The query is deferred, so
 * the reads happen only when the caller enumerates, and again on every enumeration. The Select
 * lambda and Map share _itemIndex: the lambda stores the item's position and Map builds its
 * per-item key from it.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    class AccessDnsServiceGateway : IAccessDnsServiceGateway
    {
        /// <summary>
        /// Position of the item being mapped, written by the Select lambda and read by Map; two
        /// enumerations running at once on one instance would overwrite each other's index.
        /// </summary>
        int _itemIndex = 0;
        private readonly string _userId;
        private readonly IConfigurationReader2 _reader;

        public AccessDnsServiceGateway(string userId, IConfigurationReader2 reader)
        {
            _userId = userId;
            _reader = reader;
        }

        public IEnumerable<AccessDnsService> ListDnsService()
        {
            // A null reader fails here at once rather than later during enumeration.
            if (_reader == null)
            {
                throw new InvalidOperationException("Reader is not set");
            }
            if (!_reader.ContainsKey("Public.Address"))
            {
                return Enumerable.Empty<AccessDnsService>();
            }

            // The lambda sets _itemIndex before Map runs because Map builds its key from it; for
            // the item at position 2, Map reads "Common.Web.IDP.ValidRedirectHost.2.Host".
            return _reader["Public.Address"].Select((item, index) => { _itemIndex = index; return Map(item); }).Where(dns => dns != null);
        }

        private AccessDnsService Map(IConfigurationItem item)
        {
            var KeyPublicAdress = string.Format("Public.Address");
            var KeyIdPSupport = string.Format("Common.Web.IDP.ValidRedirectHost.{0}", _itemIndex);
            if (_reader.ContainsKey(KeyPublicAdress) || _reader.ContainsKey(KeyIdPSupport))
            {
                string intranet;
                // The boolean results of these TryGetString calls are ignored, so a missing key is
                // not reported and the property gets whatever the reader leaves in the out value.
                _reader.TryGetString(string.Format("{0}.IntranetBase", KeyPublicAdress), out intranet);
                string web;
                _reader.TryGetString(string.Format("{0}.WebBase", KeyPublicAdress), out web);
                string trustedIdP;
                _reader.TryGetString(string.Format("{0}.Host", KeyIdPSupport), out trustedIdP);

                _itemIndex++;

                var descriptionParts = StripCountryFromName(item.Name).Split(new char[] { '_' }, 2);

                return new AccessDnsService()
                {
                    IntranetBase = intranet,
                    WebBase = web,
                    TrustedIDPaddress = trustedIdP,
                };
            }
            else 
            {
                return null;
            }
        }

        /// <summary>
        /// Removes a leading "SE_", "FI_" or "NO_" in any letter case, so "fi_Portal" becomes
        /// "Portal"; other names come back unchanged, and a null name throws in StartsWith.
        /// </summary>
        private static string StripCountryFromName(string name)
        {
            if (name.StartsWith("SE_", StringComparison.InvariantCultureIgnoreCase) ||
                name.StartsWith("FI_", StringComparison.InvariantCultureIgnoreCase) ||
                name.StartsWith("NO_", StringComparison.InvariantCultureIgnoreCase))
            {
                return name.Substring(3);
            }
            return name;
        }
    }
}

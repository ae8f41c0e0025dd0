/*
 * Finds the TSS service through a name-server lookup, connects, activates a role chosen by the
 * caller, and then reads data items from named security objects. The constructor either leaves a
 * connected session or disposes it and throws. Dispose releases that session. GetTssObject copies
 * the results into TssDataItem instances, so callers keep only strings once the object is closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.Common.TSS.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class TssHandler : IDisposable
    {
        private PRIVITIA.Welfare.Common.TSS.SecurityService _securityService;

        public TssHandler(string server, string domain, string user, string password, string role)
        {
            var nameService = new NameService(new List<TnsServerAddress> { new TnsServerAddress { Address = server } });
            // Asks the name server for the service "tss" with an empty second argument and takes
            // the first match. An empty result leads to the exception in the else branch.
            var tnsServerInfo = nameService.Lookup("tss", string.Empty).FirstOrDefault();

            if (tnsServerInfo != null)
            {
                // The host and port come from the lookup result, not from a default port.
                _securityService = new PRIVITIA.Welfare.Common.TSS.SecurityService(tnsServerInfo.ServiceAddress.Host, tnsServerInfo.ServiceAddress.Port, domain);

                try
                {
                    _securityService.Connect(user, password);
                }
                catch (Exception)
                {
                    _securityService.Dispose();
                    throw new Exception(string.Format("Failed to connect to tss (domain={0}, user={1})", domain, user));
                }
                try
                {
                    _securityService.ActivateRole(role);
                }
                catch (Exception)
                {
                    _securityService.Dispose();
                    throw new Exception(string.Format("Failed to activate role on tss (domain={0}, user={1}, role={2})", domain, user, role));
                }
            }
            else
            {
                throw new Exception("TssHandler error, Namseservice lookup to tss failed");
            }
        }

        public List<TssDataItem> GetTssObject(string tssObjectName, SecurityObjectType tssObjectType, List<ReadAttribute> additionalReadAttributes, string section, string key)
        {
            var tssValues = new List<TssDataItem>();
            using (var securityObject = _securityService.OpenObject(tssObjectName, tssObjectType, OpenAttribute.IgnoreFileNotFound | OpenAttribute.ReadOnly))
            {
                foreach (var d in securityObject.GetDataItems(section, key, ReadAttribute.GetStartupValues | ReadAttribute.Demanded))
                {
                    var readvalue = d.Value;
                    // Each additional attribute triggers a fresh Read that starts from the
                    // original d.Value as its default. Only the last attribute's result is kept,
                    // and with an empty list the value from GetDataItems is used unchanged.
                    foreach (var readAttribute in additionalReadAttributes)
                    {
                        readvalue = securityObject.Read(d.Section, d.Key, d.Value, readAttribute);
                    }
                    tssValues.Add(new TssDataItem(d.Section, d.Key, readvalue));
                }
            }
            return tssValues;
        }

        public void Dispose()
        {
            if (_securityService != null)
            {
                _securityService.Dispose();
            }
        }
    }
}

/*
 * Reads and writes feature flags stored as "Gem.Flag" data items on the "VoO.Konfigurering" object
 * of a TSS security service. Both public methods take the same path. They look up the "tss"
 * service through the configured name server and open a SecurityService for the configured domain.
 * They then connect with the stored login, activate the stored role and open the object. Listing
 * joins each flag value with its "Gem.FlagDescription" text, and saving writes back only flags
 * marked editable. Connect and role failures come back as LoginException and
 * ActivateRoleException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Lang;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Exceptions;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public class GemFlagGateway : IGemFlagGateway
    {
        /// <summary>
        /// These are stored flag values: 1 means on and locked, 2 means on and changeable, -1 means
        /// off and changeable. A flag is enabled for 1 or 2 and editable for -1 or 2.
        /// </summary>
        private const int FlagInactive = -1;
        private const int FlagActive = 1;
        private const int FlagActiveChangeable = 2;

        /// <summary>
        /// Connection settings are kept as given and used unchanged on every call; the constructor
        /// does not check them.
        /// </summary>
        private readonly string _nameServer;
        private readonly string _login;
        private readonly string _tssPassword;
        private readonly string _tssDomainId;
        private readonly string _tssRole;
        
        public GemFlagGateway(string nameServer, string login, string tssPassword, string tssDomainId, string tssRole)
        {
            _nameServer = nameServer;
            _login = login;
            _tssPassword = tssPassword;
            _tssDomainId = tssDomainId;
            _tssRole = tssRole;
        }


        public IEnumerable<GemFlag> ListGemFlags()
        {
            // A new name service lookup and connection are made on every call, and nothing is
            // cached between calls. Only the first "tss" entry is used; if there is none, the
            // exception at the end of the method is thrown.
            var nameService = new NameService(new[] { new TnsServerAddress { Address = _nameServer } });
            var tnsServerInfo = nameService.Lookup("tss", string.Empty).FirstOrDefault();
            if (tnsServerInfo != null)
            {
                var gemFlags = new List<GemFlag>();
                using (var securityService = new SecurityService(tnsServerInfo.ServiceAddress.Host, tnsServerInfo.ServiceAddress.Port, _tssDomainId))
                {
                    // The role is activated after the connect call. Both wrappers replace any
                    // failure with their own exception type, and the original exception is not
                    // attached.
                    Connect(securityService, _login, _tssPassword);
                    ActivateRole(securityService, _tssRole);

                    using (var item = securityService.OpenObject("VoO.Konfigurering", SecurityObjectType.Gem, OpenAttribute.Write))
                    {
                        var flags = new Dictionary<string, string>();

                        // A null result counts as a read failure, but an empty sequence just gives
                        // an empty list.
                        var flagsDataItems = item.GetDataItems("Gem.Flag", string.Empty, ReadAttribute.IgnoreEditRecord);
                        if (flagsDataItems == null)
                            throw new CommonException("Failed to read Gem.Flag from TSS");
                        // If a key is repeated, the later value overwrites the earlier one.
                        foreach (var dataItem in flagsDataItems)
                            flags[dataItem.Key] = dataItem.Value;

                        var descriptions = new Dictionary<string, string>();
                        var flagsDescriptionDataItems = item.GetDataItems("Gem.FlagDescription", string.Empty, ReadAttribute.IgnoreEditRecord);
                        if (flagsDescriptionDataItems == null)
                            throw new CommonException("Failed to read Gem.FlagDescription from TSS");
                        foreach (var dataItem in flagsDescriptionDataItems)
                            descriptions[dataItem.Key] = dataItem.Value;

                        // Only the texts "-1", "1" and "2" pass this filter, so a flag stored as
                        // "0" or any other text is left out of the result. This also keeps
                        // int.Parse below from failing.
                        foreach (var flag in from entry in flags where entry.Value.Equals("-1") || entry.Value.Equals("1") || entry.Value.Equals("2") select entry)
                        {
                            var id = flag.Key;
                            // A flag with no matching description gets an empty string rather than
                            // an error.
                            var description = descriptions.ContainsKey(flag.Key) ? descriptions[flag.Key] : string.Empty;
                            var value = int.Parse(flag.Value);
                            // For example, "2" gives enabled and editable, "1" gives enabled but
                            // not editable, and "-1" gives disabled but editable.
                            var isEnabled = (value == FlagActive || value == FlagActiveChangeable);
                            var editable = (value == FlagInactive || value == FlagActiveChangeable);
                            var gemFlag = new GemFlag(id, description, isEnabled, editable);
                            gemFlags.Add(gemFlag);
                        }
                    }
                }
                // The list keeps the order in which the Gem.Flag items were read, and it is
                // returned only after the object and the service have been disposed.
                return gemFlags;
            }
            throw new CommonException("ListGemFlags error, Nameservice lookup too tss failed");
        }

        public void SaveGemFlags(List<GemFlag> flags)
        {
            var nameService = new NameService(new[] { new TnsServerAddress { Address = _nameServer } });
            var tnsServerInfo = nameService.Lookup("tss", string.Empty).FirstOrDefault();
            if (tnsServerInfo != null)
            {
                using (var securityService = new SecurityService(tnsServerInfo.ServiceAddress.Host, tnsServerInfo.ServiceAddress.Port, _tssDomainId))
                {
                    Connect(securityService, _login, _tssPassword);
                    ActivateRole(securityService, _tssRole);

                    using (var item = securityService.OpenObject("VoO.Konfigurering", SecurityObjectType.Gem, OpenAttribute.Edit))
                    {
                        // Flags that are not editable are skipped, so a flag stored as 1 is never
                        // rewritten. An editable flag is saved as 2 when activated and -1
                        // otherwise, so it stays changeable after the save.
                        foreach (var flag in flags.Where(f => f.Editable))
                        {
                            var newValue = flag.Activated ? FlagActiveChangeable : FlagInactive;
                            // CreateRecord lets the write add a key that is not present yet. The
                            // first failed write throws, so later flags are not written while
                            // earlier writes stay as made.
                            var wrote = item.Write("Gem.Flag", flag.Id, newValue, WriteAttribute.CreateRecord);
                            if (!wrote)
                                throw new Exception($"Failed to write key(VoO.Konfigurering/Gem.Flag/{flag.Id}) for domain {_tssDomainId}."); 
                        }
                    }
                }
                return;
            }
            throw new Exception("Failed to SaveGemFlags, Nameservice lookup for tss failed.");
        }

        /// <summary>
        /// Wraps role activation so that any exception becomes an ActivateRoleException naming the
        /// role and the domain.
        /// </summary>
        static private void ActivateRole(SecurityService securityService, string tssRole)
        {
            try
            {
                securityService.ActivateRole(tssRole);
            }
            catch (Exception)
            {
                throw new ActivateRoleException($"Failed to activate {tssRole} for domain {securityService.Domain}.");
            }
        }

        /// <summary>
        /// Wraps the login so that any exception becomes a LoginException naming the server and
        /// domain; the password is not included in the message.
        /// </summary>
        static private void Connect(SecurityService securityService, string login, string tssPassword)
        {
            try
            {
                securityService.Connect(login, tssPassword);
            }
            catch (Exception)
            {
                throw new LoginException($"Failed to login to tss server {securityService.RealServer} {securityService.Domain}.");
            }
        }
    }
}

/*
 * Wraps one SecurityService session and exposes user-account operations on it. The constructor
 * resolves the service through NameService, logs in with the system user and activates "SysRole".
 * The methods check, create, disable and delete users; set the IDP logon flag and person-id
 * mappings; and read or write AD credentials in each user's "IdpData" section. Configuration comes
 * from the "TCC.Konfiguration" and "TSS.Konfiguration" units, and every object is opened per call
 * inside a using block. For AD provisioning, GetTssIdpUser or CreateAdCredentials builds a
 * TssIdpUser, and WriteAdCredentials stores its credentials back on the user.
 */
using PRIVITIA.Welfare.Titan.Misc.Container;
using System;
using System.Collections.Generic;
using TitanCLR;
using TitanCLR.Security;
using Object = TitanCLR.Security.Object;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
    public class TssHandler : IDisposable
    {
        /// <summary>
        /// The single session used by every method. It is created in the constructor and released
        /// by Dispose.
        /// </summary>
        private readonly SecurityService _securityService;

        public string TnsAddress { get; }

        private string TssSysUser { get; }
        private string TssSysPwd { get; }
        public string TssDomain { get; }

        /// <summary>
        /// Re-reads the configuration unit on every access and falls back to "1" when no value is
        /// set.
        /// </summary>
        public string ProvisioningVersionStr
        {
            get
            {
                using (var tccConfigObject = _securityService.OpenObject("TCC.Konfiguration", ObjectType.Unit, OpenAttribute.Read | OpenAttribute.Parent))
                {
                    return tccConfigObject.Read("Data", "ProvisioningVersion", "1");
                }
            }
        }

        public TssHandler(string tnsAddress, string tssSysUser, string tssSysPwd, string tssDomain)
        {
            TnsAddress    = tnsAddress;
            TssSysUser   = tssSysUser;
            TssSysPwd    = tssSysPwd;
            TssDomain    = tssDomain;
            // The addresses are set before Lookup, which resolves the service address of ModuleCSS
            // from them.
            NameService.Addresses = TnsAddress;
            var serverInfo = NameService.Lookup(Configuration.Definition.ModuleCSS);

            _securityService = new SecurityService(serverInfo.ServiceAddress);
            // On a failed login or role activation the session is disposed here, because a
            // throwing constructor leaves the caller no object on which to call Dispose.
            if (!_securityService.Connect(TssSysUser, TssSysPwd, TssDomain))
            {
                _securityService.Dispose();
                throw new Exception("Not able to connect to tss");
            }
            try
            {
                _securityService.ActivateRole("SysRole");
            }
            catch (Exception e)
            {
                _securityService.Dispose();
                throw new Exception("Unable to activate SysRole", e);
            }
        }

        public bool TssIdExist(string tssId)
        {
            try
            {
                // Opens and immediately closes the object as an existence probe.
                using (_securityService.OpenObject(tssId, ObjectType.User, OpenAttribute.Read | OpenAttribute.Parent)) { }
            }
            catch (Exception e)
            {
                // Only an exception whose message starts with "Failed to open object" means the
                // user is absent; any other exception propagates.
                if (e.Message.StartsWith("Failed to open object"))
                    return false;
                throw;
            }

            return true;
        }

        /// <summary>
        /// A user counts as available when its Disabled value is "0", and a missing value also
        /// reads as "0". An unknown tssId throws, because the open is not guarded here.
        /// </summary>
        public bool TssIdAvailable(string tssId)
        {
            using (var user = _securityService.OpenObject(tssId, ObjectType.User, OpenAttribute.Read | OpenAttribute.Parent))
            {
                return string.Equals("0",
                                     user.Read("Object", "Disabled", "0"));
            }
        }

        /// <summary>
        /// "Bramezo" maps to an empty role, meaning no base role. Any other unlisted unit throws,
        /// and since CreateAccount calls this first, nothing is created for such a unit.
        /// </summary>
        private string GetUnitBaseRole(string unit)
        {
            if (unit.Equals("VoO", StringComparison.InvariantCultureIgnoreCase))
                return "VoO.BehörighetsansvarigBas";
            if (unit.Equals("IFO", StringComparison.InvariantCultureIgnoreCase))
                return "IFO.BehörighetsansvarigBas";
            if (unit.Equals("Bramezo", StringComparison.InvariantCultureIgnoreCase))
                return "";
            throw new Exception("Unit not applicable: " + unit);
        }

        public void CreateAccount(string tssId, string name, string description, string unit)
        {
            var baseRole = GetUnitBaseRole(unit);
            using (var user = _securityService.CreateObject(tssId, ObjectType.User))
            {
                user.Write("Object", "Name", name);
                user.Write("Object", "Description", description);
                user.Write("Logon", "TSS", "0");

                if (baseRole.Length > 0)
                {
                    using (var role = _securityService.OpenObject(baseRole, ObjectType.Role, OpenAttribute.Parent))
                    {
                        role.AddAuthority(user);
                    }
                }

                // Only "Bramezo" accounts are given containment of "@Samtliga.Roller"; other units
                // return after the base role is granted.
                if (!unit.Equals("Bramezo", StringComparison.InvariantCultureIgnoreCase))
                    return;
                using (var allRoles = _securityService.OpenObject("@Samtliga.Roller", ObjectType.Role, OpenAttribute.Read | OpenAttribute.Parent))
                {
                    user.AddContainment(allRoles);
                }
            }
        }

        public void DeleteAccount(string tssId)
        {
            _securityService.DeleteObject(tssId, ObjectType.User, DeleteAttribute.DeleteReferences);
        }

        /// <summary>
        /// Any failure to open or read the user is logged to the console and reported as false. The
        /// result is true only for an exact "1".
        /// </summary>
        public bool IsIdpUser(string tssId)
        {
            var found = string.Empty;
            try
            {
                using (var tssUserObject = _securityService.OpenObject(tssId, ObjectType.User, OpenAttribute.Read | OpenAttribute.Parent))
                {
                    found = tssUserObject.Read("Logon", "IDP", "");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to read from tss during IsIdpUser: " + e.Message);
            }
            return found.Equals("1");
        }

        /// <summary>
        /// Values not set on the user come back as empty strings.
        /// </summary>
        public Credentials GetAdCredentials(string tssId)
        {
            var credentials = new Credentials();
            using (var user = _securityService.OpenObject(tssId, ObjectType.User, OpenAttribute.Read | OpenAttribute.Parent))
            {
                credentials.User     = user.Read("IdpData", "AdUser",     "");
                credentials.Password = user.Read("IdpData", "AdPassword", "");
                credentials.Domain   = user.Read("IdpData", "AdDomain",   "");
            }
            return credentials;
        }

        /// <summary>
        /// This and the three readers below each open the configuration unit separately and return
        /// "" when their value is missing.
        /// </summary>
        private string GetEnvironmentType()
        {
            string environmentType;
            using (var tccConfigObject = _securityService.OpenObject("TCC.Konfiguration", ObjectType.Unit, OpenAttribute.Read | OpenAttribute.Parent))
            {
                environmentType = tccConfigObject.Read("Data", "EnvironmentType", "");
            }
            return environmentType;
        }

        public string GetMunicipalityCode()
        {
            string municipalityCode;
            using (var tccConfigObject = _securityService.OpenObject("TCC.Konfiguration", ObjectType.Unit, OpenAttribute.Read | OpenAttribute.Parent))
            {
                municipalityCode = tccConfigObject.Read("Data", "KundId", "");
            }
            return municipalityCode;
        }

        public string GetDomainIdentifier()
        {
            string domainIdentifier;
            using (var tccConfigObject = _securityService.OpenObject("TCC.Konfiguration", ObjectType.Unit, OpenAttribute.Read | OpenAttribute.Parent))
            {
                domainIdentifier = tccConfigObject.Read("Data", "DomainIdentifier", "");
            }
            return domainIdentifier;
        }

        public string GetDnsConnectString()
        {
            string dnsConnectString;
            using (var tccConfigObject = _securityService.OpenObject("TCC.Konfiguration", ObjectType.Unit, OpenAttribute.Read | OpenAttribute.Parent))
            {
                dnsConnectString = tccConfigObject.Read("Data", "DnsConnectString", "");
            }
            return dnsConnectString;
        }

        public string GetName(string tssId)
        {
            string name;
            using (var tssUserObject = _securityService.OpenObject(tssId, ObjectType.User, OpenAttribute.Read | OpenAttribute.Parent))
            {
                name = tssUserObject.Read("Object", "Name", "");
            }
            return name;
        }

        public void Dispose()
        {
            _securityService?.Dispose();
        }

        public bool SetUserIdpState(string tssId, PRIVITIA.Welfare.Titan.Misc.Container.PersonId id, bool enable)
        {
            // An empty lookup result means the id is unmapped. A mapping to this same tssId is
            // accepted. This method does not create the mapping itself.
            var previousTssId = _securityService.LookupUserId(id.Type, id.Normalized());
            if (previousTssId != "" &&
                previousTssId !=  tssId)
            {
                throw new Exception($"Mapping from {id} ({id.Type}) already exist for user {previousTssId}");
            }

            return SetIdpUser(tssId, enable);
        }

        private bool SetIdpUser(string tssId, bool value)
        {
            var idpFlag = value ? "1" : "0";
            using (var targetUser = _securityService.OpenObject(tssId, ObjectType.User, OpenAttribute.Write | OpenAttribute.Parent))
            {
                // Reads the old flag as a number with default 0 before overwriting it. For
                // example, old "1" with enable false writes "0" and returns true.
                var previous = targetUser.Read("Logon", "IDP", 0);
                targetUser.Write("Logon", "IDP", idpFlag);
                return previous == 1;
            }
        }

        private void SetTssIdMapping(string idType, string idNormalized, string tssId)
        {
            // Any existing mapping, even to a different tssId, leaves the table unchanged.
            if (_securityService.LookupUserId(idType, idNormalized) != "")
            {
                return;
            }
            using (var idMappingObject = _securityService.OpenObject("TSS.TssIdTabell", ObjectType.Unit, OpenAttribute.Write | OpenAttribute.Parent))
            {
                idMappingObject.Write(idType, idNormalized, tssId);
            }
        }

        /// <summary>
        /// Applies each id in order and returns the prior values in the same order.
        /// </summary>
        public void UpdateAccount(string tssId, IEnumerable<PersonId> personIds, out IEnumerable<PersonId> previousIds)
        {
            var previousIdList = new List<PersonId>();
            foreach (var id in personIds)
            {
                UpdateAccount(tssId, id, out var previousId);
                previousIdList.Add(previousId);
            }
            previousIds = previousIdList;
        }

        /// <summary>
        /// Writes a list of ids back the same way, such as the list returned by the overload above,
        /// and discards their prior values.
        /// </summary>
        public void UpdateAccount(string tssId, IEnumerable<PersonId> previousIds)
        {
            foreach (var previousId in previousIds)
            {
                UpdateAccount(tssId, previousId, out _);
            }
        }

        private void UpdateAccount(string tssId, PersonId personId, out PersonId previousId)
        {
            // The mapping is written before the user object is opened. SetTssIdMapping never
            // overwrites an existing entry.
            SetTssIdMapping(personId.Type, personId.Normalized(), tssId);
            using (var user = _securityService.OpenObject(tssId, ObjectType.User, OpenAttribute.Write | OpenAttribute.Parent))
            {
                // Read before the write, so previousId reflects the old value, or "" when the user
                // had none.
                var previous = user.Read("Object", personId.Type, "");
                user.Write("Object", personId.Type,                 personId.Id());
                user.Write("Object", personId.Type + "Normalized",  personId.Normalized());
                // For "Ssn" ids the plain id is also written to "PID".
                if (personId.Type == "Ssn")
                {
                    user.Write("Object", "PID", personId.Id());
                }
                previousId = PersonIdFactory.CreatePersionId(personId.Type, previous);
            }
        }

        public TssIdpUser GetTssIdpUser(string tssId)
        {
            // Only provisioning version "3", or version "2" with an empty environment type, is
            // supported; anything else throws.
            if (!ProvisioningVersionStr.Equals("3") && 
                !(ProvisioningVersionStr.Equals("2") && GetEnvironmentType().Length == 0)
               )
            {
                throw new Exception("Provisioning version not supported");
            }
            // The TssIdpUser setters validate their input, so, for example, a KundId that is not
            // four digits throws here.
            return new TssIdpUser(GetEnvironmentType(),
                                  GetMunicipalityCode(),
                                  GetDomainIdentifier(),
                                  tssId,
                                  GetName(tssId), 
                                  GetAdCredentials(tssId)
            );
        }

        /// <summary>
        /// Fails early when no DnsConnectString is configured. The credentials are only set on the
        /// returned object and are not stored until WriteAdCredentials is called.
        /// </summary>
        public TssIdpUser CreateAdCredentials(string tssId)
        {
            var adDomainConnectString = GetDnsConnectString();
            if (string.IsNullOrEmpty(adDomainConnectString))
            {
                throw new Exception("Cannot find any ad domain");
            }
            return CreateAdCredentials(tssId, adDomainConnectString);
        }

        private TssIdpUser CreateAdCredentials(string tssId, string adDomainConnectString)
        {
            var tssIdpUser = GetTssIdpUser(tssId);
            return CreateAdCredentials(tssIdpUser, adDomainConnectString);
        }

        private static TssIdpUser CreateAdCredentials(TssIdpUser tssIdpUser, string adDomainConnectString)
        {
            // The random-password credentials are generated for the derived SamAccountName.
            tssIdpUser.Credentials = Credentials.GetCredentialsRandomPassword(tssIdpUser.SamAccountName, adDomainConnectString);
            return tssIdpUser;
        }

        /// <summary>
        /// Expects tssIdpUser.Credentials to be set, because each of its three values is written.
        /// </summary>
        public void WriteAdCredentials(TssIdpUser tssIdpUser)
        {
            using (var user = _securityService.OpenObject(tssIdpUser.TssId, ObjectType.User, OpenAttribute.Write | OpenAttribute.Parent))
            {
                user.Write("IdpData", "AdUser",     tssIdpUser.Credentials.User);
                user.Write("IdpData", "AdPassword", tssIdpUser.Credentials.Password);
                user.Write("IdpData", "AdDomain",   tssIdpUser.Credentials.Domain);
            }
        }

        public AdSettings GetAdSettings()
        {
            var settings = new AdSettings();
            using (var tccConfigObject = _securityService.OpenObject("TCC.Konfiguration", ObjectType.Unit, OpenAttribute.Read | OpenAttribute.Parent))
            {
                // Each value is read only if the freshly created AdSettings left it empty.
                if (string.IsNullOrEmpty(settings.DnsConnectString))
                {
                    settings.DnsConnectString = tccConfigObject.Read("Data", "DnsConnectString", "");
                }
                if (string.IsNullOrEmpty(settings.DnsConnectType))
                {
                    settings.DnsConnectType = tccConfigObject.Read("Data", "DnsConnectType", "");
                }
                if (string.IsNullOrEmpty(settings.DomainContainer))
                {
                    settings.DomainContainer = tccConfigObject.Read("Data", "DomainContainer", "");
                }
                if (string.IsNullOrEmpty(settings.User))
                {
                    settings.User = tccConfigObject.Read("Data", "AdSysUser", "");
                }
                if (string.IsNullOrEmpty(settings.Password))
                {
                    settings.Password = tccConfigObject.Read("Data", "AdSysPassword", "");
                }
                if (string.IsNullOrEmpty(settings.TemplateUser))
                {
                    settings.TemplateUser = tccConfigObject.Read("Data", "AdTemplateUser", "");
                }
                if (string.IsNullOrEmpty(settings.HomeDirectoryRoot))
                {
                    settings.HomeDirectoryRoot = tccConfigObject.Read("Data", "AdHomeDirectoryRoot", "");
                }
                if (string.IsNullOrEmpty(settings.HomeDrive))
                {
                    settings.HomeDrive = tccConfigObject.Read("Data", "AdHomeDrive", "");
                }
                if (string.IsNullOrEmpty(settings.Company))
                {
                    settings.Company = tccConfigObject.Read("Data", "Company", "");
                }
            }
            // Filled after the configuration unit is closed, because ProvisioningVersionStr opens
            // that unit itself.
            if (string.IsNullOrEmpty(settings.ProvisioningVersion))
            {
                settings.ProvisioningVersion = ProvisioningVersionStr;
            }
            return settings;
        }

        public Dictionary<string, string> GetUnusableUsersWithDefinedAdUsers()
        {
            var adUsers = new Dictionary<string, string>();
            int maxNoLogonPeriod;
            using (var configInfoObject = _securityService.OpenObject("TSS.Konfiguration", ObjectType.Unit, OpenAttribute.Read))
            {
                // With no configured value, 36500 days is used.
                maxNoLogonPeriod = configInfoObject.Read("Logon", "MaxNoLogonPeriod", 36500);
            }

            // Enumerates all user objects and passes each one's data, with the current time, to
            // TssHandlerHelper.IsUnusable.
            using (var userObjects = _securityService.Role.GetAuthorities("", ObjectType.User, EnumAttribute.All))
            {
                foreach (var objectInfo in userObjects)
                {
                    var userData = GetUserData(objectInfo);
                    if (!TssHandlerHelper.IsUnusable(userData, maxNoLogonPeriod, DateTime.Now))
                        continue;
                    var adUser = TssHandlerHelper.GetAdUser(userData);
                    // Users without an AD user name are left out. Dictionary.Add would throw if
                    // the same user id appeared twice.
                    if (adUser.Length != 0)
                    {
                        adUsers.Add(objectInfo.Id, adUser);
                    }
                }
            }
            return adUsers;
        }

        /// <summary>
        /// The same enumeration as GetUnusableUsersWithDefinedAdUsers, with the filter reversed to
        /// keep usable users.
        /// </summary>
        public Dictionary<string,string> GetUsableUsers()
        {
            var adUsers = new Dictionary<string, string>();
            int maxNoLogonPeriod;
            using (var configInfoObject = _securityService.OpenObject("TSS.Konfiguration", ObjectType.Unit, OpenAttribute.Read))
            {
                maxNoLogonPeriod = configInfoObject.Read("Logon", "MaxNoLogonPeriod", 36500);
            }
            using (var userObjects = _securityService.Role.GetAuthorities("", ObjectType.User, EnumAttribute.All))
            {
                foreach (var objectInfo in userObjects)
                {
                    var userData = GetUserData(objectInfo);
                    if (TssHandlerHelper.IsUnusable(userData, maxNoLogonPeriod, DateTime.Now))
                        continue;
                    var adUser = TssHandlerHelper.GetAdUser(userData);
                    if (adUser.Length != 0)
                    {
                        adUsers.Add(objectInfo.Id, adUser);  
                    }
                }
            }
            return adUsers;
        }

        /// <summary>
        /// Blanks the same three "IdpData" values that WriteAdCredentials sets.
        /// </summary>
        public void DeleteAdSettings(string tssUser)
        {
            using (var user = _securityService.OpenObject(tssUser, ObjectType.User, OpenAttribute.Write | OpenAttribute.Parent))
            {
                user.Write("IdpData", "AdUser",     string.Empty);
                user.Write("IdpData", "AdPassword", string.Empty);
                user.Write("IdpData", "AdDomain",   string.Empty);
            }
        }

        /// <summary>
        /// After this, TssIdAvailable reports false for the user.
        /// </summary>
        public void SetUnavailable(string tssUser)
        {
            using (var user = _securityService.OpenObject(tssUser, ObjectType.User, OpenAttribute.Write | OpenAttribute.Parent))
            {
                user.Write("Object", "Disabled", "1");
            }
        }

        /// <summary>
        /// Builds a section → key → value map from the user's TitanData items. AddDataItem returns
        /// the map to keep using.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> GetUserData(ObjectInfo objectInfo)
        {
            var userData = new Dictionary<string, Dictionary<string, string>>();
            using (var userObject = _securityService.OpenObject(objectInfo.Id, ObjectType.User, OpenAttribute.Read | OpenAttribute.Parent))
            {
                using (var dataitems = userObject.GetDataItems("", "", ReadAttribute.TitanData))
                {
                    foreach (DataItem item in dataitems)
                    {
                        userData = TssHandlerHelper.AddDataItem(item.Section, item.Key, item.Value, userData);
                    }
                }
            }
            return userData;
        }
    }
}

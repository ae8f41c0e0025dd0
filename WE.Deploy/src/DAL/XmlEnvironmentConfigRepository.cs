/*
 * Supplies deployment environment settings read once from an XML configuration document. These
 * cover paths, roles, the meta service address, credentials, free-form variables, certificate
 * thumbprints and IIS site types. The constructor runs ParseXml, which fills properties and
 * dictionaries and decrypts password values on the way; afterwards the getters only look values
 * up. Many interface members return fixed answers or have empty bodies: every role, country,
 * feature and package counts as present, installed and diagnosed, and override-role and
 * installation-flag calls store nothing. Database admin credentials come from an object set
 * explicitly or else are assembled from variables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using System.Xml.XPath;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Data.Configuration;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.Common.Security;
using WE.Deploy.Actions;
using WE.Deploy.Entities;
using Task = System.Threading.Tasks.Task;

namespace WE.Deploy.DAL
{
	public class XmlEnvironmentConfigRepository : IEnvironmentConfigRepository
	{
		public string RootPath
		{
			get;
			set;
		}

		public Uri LicensePackageUri
		{
			get;
			private set;
		}

		public LicenseAction LicenseAction
		{
			get;
			private set;
		}

		public string IisConfigPath
		{
			get;
			private set;
		}

		public string InstallationPath
		{
			get;
			private set;
		}

		public string ExtraBinPath
		{
			get;
			private set;
		}

		public string IisSitesPath
		{
			get;
			private set;
		}

		/// <summary>
		///     Domain to perform installation on
		/// </summary>
		public string Domain
		{
			get;
		}

		/// <summary>
		///     List of all service repository domains (meta) available for the current installation.
		/// </summary>
		public IEnumerable<string> MetaDomains
		{
			get
			{
				// Yields a one-element list holding Domain, or an empty list when no domain was
				// given.
				if ( !string.IsNullOrEmpty(this.Domain) )
				{
					return new List<string>
					{
						this.Domain
					};
				}

				return new List<string>();
			}
		}

		public string Category
		{
			get;
		}

		public string BatchPath
		{
			get;
			private set;
		}

		public string WindowsServicePath
		{
			get;
			private set;
		}

		public string ApplicationPath
		{
			get;
			private set;
		}

		public string TempPath
		{
			get;
			private set;
		}

		public IEnumerable<string> Roles
		{
			get
			{
				return this._roles;
			}
		}

		/// <summary>
		///     List of roles that can be moved.
		/// </summary>
		public IEnumerable<string> MovableRoles
		{
			get
			{
				// The filter is applied to the roles read from the XML on each access.
				return IisAppMovableRolesUtil.FilterMovableRoles(this.Roles);
			}
		}

		public bool LoadBalancerWithSslTermination
		{
			get
			{
				return false;
			}
		}

		private string DeployUser
		{
			get;
			set;
		}

		private string DeployPassword
		{
			get;
			set;
		}

		private Dictionary<string,Pair<string,string>> ApplicationPoolCredentials
		{
			get;
			set;
		}

		private Dictionary<string,Pair<string,string>> WindowsServiceCredentials
		{
			get;
			set;
		}

		private Dictionary<string, string> Variables
		{
			get;
			set;
		}

		private Dictionary<string, string> ThumbprintsForWebSite
		{
			get;
			set;
		}

		private Dictionary<string, string> ThumbprintsForPort
		{
			get;
			set;
		}

		private Dictionary<string, IisSiteType> SiteTypes
		{
			get;
			set;
		}

		private readonly List<string> _roles;

		/// <summary>
		/// Set through SetAdminCredentials; when not null, it takes precedence over credentials
		/// built from variables.
		/// </summary>
		private DatabaseSourceAndAdminCredentials _databaseSourceAndAdminCredentials;

		private FileCache _fileCache;

		public IFileCache FileCache
		{
			get
			{
				// Created on first access and then reused, so it keeps the InstallationPath value
				// of that moment.
				if ( this._fileCache == null )
				{
					this._fileCache = new FileCache(this.InstallationPath);
				}

				return this._fileCache;
			}
		}

		public Uri MetaServiceUri
		{
			get;
			private set;
		}

		/// <summary>
		/// XDocument.Load reads and parses the file at xmlPath, so a missing or malformed file
		/// fails here, in the constructor.
		/// </summary>
		public XmlEnvironmentConfigRepository(string xmlPath, string domain) : this(XDocument.Load(xmlPath), domain)
		{
		}

		public XmlEnvironmentConfigRepository(XNode document, string domain)
		{
			this._roles = new List<string>();

			this.Domain = domain;

			// Category always stays null for this repository.
			this.Category = null;

			// ParseXml fills _roles, so the list must exist before this call.
			this.ParseXml(document);

			this._databaseSourceAndAdminCredentials = null;
		}

		public void GetDeployCredentials(out string user, out string password)
		{
			user = this.DeployUser;
			password = this.DeployPassword;
		}

		public void GetApplicationPoolCredentials(string name, out string user, out string password)
		{
			if ( !this.ApplicationPoolCredentials.ContainsKey(name) )
			{
				var poolNames = string.Join(",", ApplicationPoolCredentials.Keys);
				// The message lists the configured pool names, which shows a mismatched name at
				// once.
				throw new ArgumentException("credentials for application pool " + name + " not available. credentials configured " + poolNames);
			}

			var poolCredentials = this.ApplicationPoolCredentials[name];
			user = poolCredentials.First;
			password = poolCredentials.Second;
		}

		public void GetWindowsServiceCredentials(string name, out string serviceUser, out string servicePassword)
		{
			if ( this.WindowsServiceCredentials.ContainsKey(name) )
			{
				var serviceCredentials = this.WindowsServiceCredentials[name];
				serviceUser = serviceCredentials.First;
				servicePassword = serviceCredentials.Second;
				// A bare user name with no domain or UPN part gets this machine's host name, so
				// 'svc' becomes 'HOST\svc'; 'DOMAIN\svc' and 'svc@domain' are left unchanged.
				if ( !serviceUser.Contains("\\") && !serviceUser.Contains("@") )
				{
					//add hostname, so we get local user
					IPGlobalProperties ipProperties = new IPGlobalProperties();
					serviceUser = ipProperties.HostName + @"\" + serviceUser;
				}
			}
			else
			{
				// An unknown service gives a null user and password instead of throwing, unlike an
				// unknown application pool.
				serviceUser = null;
				servicePassword = null;
			}
		}

		public string GetVariable(string name)
		{
			if ( !this.Variables.ContainsKey(name) )
			{
				throw new ArgumentException("variable " + name + " not available");
			}

			return this.Variables[name];
		}

		public IisSiteType GetSiteType(string name)
		{
			if ( !this.SiteTypes.ContainsKey(name) )
			{
				// A site that is not listed defaults to NoSsl.
				return IisSiteType.NoSsl;
			}

			return this.SiteTypes[name];
		}

		public string GetSiteCertificateThumbprint(string siteName, string bindingInformation)
		{
			// The key joins site and binding with a hyphen, as ParseXml stores them: site Web with
			// binding *:443: looks up 'Web-*:443:'.
			var siteInformation = siteName + "-" + bindingInformation;

			if ( !this.ThumbprintsForWebSite.ContainsKey(siteInformation) )
			{
				var siteNames = string.Join(",", ThumbprintsForWebSite.Keys);
				throw new ArgumentException("thumbprint for site " + siteName + " with bindingInformation " + bindingInformation + " not available. bindings configured " + siteNames);
			}

			return this.ThumbprintsForWebSite[siteInformation];
		}

		public string GetPortCertificateThumbprint(int port)
		{
			// Port keys are the element text from the XML, so only the plain decimal form such as
			// '443' matches; a port without a thumbprint gives null rather than an exception.
			var portInformation = port.ToString();

			if ( !this.ThumbprintsForPort.ContainsKey(portInformation) )
			{
				return null;
			}

			return this.ThumbprintsForPort[portInformation];
		}

		public bool HaveVariable(string variable)
		{
			return this.Variables.ContainsKey(variable);
		}

		public bool HaveRole(string role)
		{
			// No filtering happens here: all roles, countries and features count as present, and
			// none as excluded.
			return true;
		}

		public bool HaveExcludeRole(string role)
		{
			return false;
		}

		public bool HaveCountry(string role)
		{
			return true;
		}

		public bool HaveDeployFeature(DeployFeature feature)
		{
			return true;
		}

		/// <summary>
		/// Override-role calls store nothing, and GetOverrideRoles always returns an empty
		/// sequence.
		/// </summary>
		public void RegisterOverrideRoles(string packageName)
		{
		}

		public void RegisterOverrideRoles(string packageName, IEnumerable<string> roles)
		{
		}

		public void RemoveOverrideRoles(string packageName)
		{
		}

		public void RemoveOverrideRoles(string packageName, IEnumerable<string> roles)
		{
		}

		public IEnumerable<string> GetOverrideRoles(string packageName)
		{
			return Enumerable.Empty<string>();
		}

		public void RegisterIisApplication(string packageName, string sourceFileName, bool movable)
		{
		}

		/// <summary>
		/// Installation and diagnosis flags are not kept; IsInstalled and IsDiagnosed report true
		/// for every package.
		/// </summary>
		public void SetInstalled(string packageName, bool installed)
		{
		}

		public void SetDiagnosed(string packageName, bool diagnosed)
		{
		}

		public bool IsInstalled(string packageName)
		{
			return true;
		}

		public bool IsDiagnosed(string packageName)
		{
			return true;
		}

		public void RemoveInstalledDiagnosedFlags(string packageName)
		{
		}

		public void SetAdminCredentials(DatabaseSourceAndAdminCredentials databaseSourceAndAdminCredentials)
		{
			this._databaseSourceAndAdminCredentials = databaseSourceAndAdminCredentials;
		}

		public DatabaseSourceAndAdminCredentials GetAdminCredentials(bool tssAdminCredentials, string metaDomainId = null)
		{
			// An explicitly set credential object overrides everything read from variables.
			if ( this._databaseSourceAndAdminCredentials != null )
			{
				return this._databaseSourceAndAdminCredentials;
			}

			var        adminUsername = "";
			var        adminPassword = "";
			// The TSS admin pair is used only when requested and both variables exist. Otherwise
			// the ADMIN pair is tried, and when neither pair is available both admin values stay
			// empty strings.
			if ( tssAdminCredentials && this.Variables.ContainsKey("TSS_ADMIN")
			                         && this.Variables.ContainsKey("TSS_ADMIN_PASSWORD") )
			{
				adminUsername = this.GetVariable("TSS_ADMIN");
				this.SecurelyDecrypt(out adminPassword, this.GetVariable("TSS_ADMIN_PASSWORD"));
			}
			else if ( this.Variables.ContainsKey("ADMIN_USERNAME") && this.Variables.ContainsKey("ADMIN_PASSWORD") )
			{
				adminUsername = this.GetVariable("ADMIN_USERNAME");
				this.SecurelyDecrypt(out adminPassword, this.GetVariable("ADMIN_PASSWORD"));
			}

			// The result needs all three database variables; if any one is missing, the method
			// returns null even when admin variables exist. For example, with these three and the
			// ADMIN pair set but tssAdminCredentials false, the admin values come from
			// ADMIN_USERNAME and ADMIN_PASSWORD.
			if ( this.Variables.ContainsKey("DATABASE_DATASOURCE") && this.Variables.ContainsKey("CREATE_DB_USER") && this.Variables.ContainsKey("CREATE_DB_PASSWD") )
			{
				this.SecurelyDecrypt(out var password, this.GetVariable("CREATE_DB_PASSWD"));
				return new DatabaseSourceAndAdminCredentials
				{
					SqlSource     = this.GetVariable("DATABASE_DATASOURCE"),
					SqlUsername   = this.GetVariable("CREATE_DB_USER"),
					SqlPassword   = password,
					AdminUsername = adminUsername,
					AdminPassword = adminPassword
				};
			}

			return null;
		}

		public bool IsOwnerOfDatabase(string domain, string databaseIdentifier)
		{
			return true;
		}

		public string GetDatabaseOwnerDomain(string domain, string databaseIdentifier)
		{
			throw new NotImplementedException();
		}

		public void AddVariables(IEnumerable<KeyValuePair<string, string>> variables)
		{
			// A variable with an existing name is overwritten, including values read from the XML.
			variables.ForEach(kv => this.Variables[kv.Key] = kv.Value);
		}

		private void ParseXml(XNode document)
		{
			foreach ( var role in document.XPathSelectElements("Configuration/Roles/Role") )
			{
				// Each Role element's text becomes a role, in document order; duplicates are kept.
				this._roles.Add(role.Value);
			}

			// A missing element gives null through ElementValueSafe, so absent settings leave
			// their properties null.
			var metaServiceNode = ElementValueSafe(document, "Configuration/Public/Address/MetaService");
			if ( !string.IsNullOrEmpty(metaServiceNode) )
			{
				this.MetaServiceUri = new Uri(metaServiceNode);
			}

			var licensePackageSource = ElementValueSafe(document, "Configuration/Path/LicensePackage");
			// A blank or missing license source leaves LicensePackageUri null instead of failing
			// in the Uri constructor.
			this.LicensePackageUri = string.IsNullOrWhiteSpace(licensePackageSource) ? null : new Uri(licensePackageSource);

			this.LicenseAction = null;

			this.BatchPath = ElementValueSafe(document, "Configuration/Path/Batch");
			this.ExtraBinPath = ElementValueSafe(document, "Configuration/Path/ExtraBin");
			this.RootPath = ElementValueSafe(document, "Configuration/Path/Root");
			// Without a Root element, this falls back to the current directory, giving
			// .\Configuration\Iis.
			this.IisConfigPath = Path.Combine(this.RootPath ?? ".", "Configuration", "Iis");
			this.IisSitesPath = ElementValueSafe(document, "Configuration/Path/IisSite");
			this.WindowsServicePath = ElementValueSafe(document, "Configuration/Path/WindowsService");
			this.ApplicationPath = ElementValueSafe(document, "Configuration/Path/Application");
			this.TempPath = ElementValueSafe(document, "Configuration/Path/Temp");
			// InstallationPath copies Root at parse time, so the file cache is based on the Root
			// path.
			this.InstallationPath = this.RootPath;

			this.DeployUser = ElementValueSafe(document, "Configuration/Credentials/Deploy/User");
			// A missing password element gives null, which SecurelyDecrypt passes through
			// unchanged.
			this.SecurelyDecrypt(out var deployPassword, ElementValueSafe(document, "Configuration/Credentials/Deploy/Password"));
			this.DeployPassword = deployPassword;

			this.ApplicationPoolCredentials = new Dictionary<string, Pair<string, string>>();
			foreach ( var applicationPoolNode in document.XPathSelectElements("Configuration/Credentials/ApplicationPools/ApplicationPool") )
			{
				var applicationPoolNameNode = applicationPoolNode.Element("ApplicationPool");
				var applicationPoolUserNode = applicationPoolNode.Element("User");
				var applicationPoolPasswordNode = applicationPoolNode.Element("Password");
				
				// The pool name is a child element, also called ApplicationPool, inside each
				// entry; an entry lacking name, user or password is skipped, and a repeated name
				// keeps the last entry.
				if ( applicationPoolNameNode == null || applicationPoolUserNode == null || applicationPoolPasswordNode == null )
				{
					continue;
				}
				
				this.SecurelyDecrypt(out var applicationPoolPassword, applicationPoolPasswordNode.Value);
				this.ApplicationPoolCredentials[applicationPoolNameNode.Value] = new Pair<string, string>(applicationPoolUserNode.Value, applicationPoolPassword);
			}

			this.WindowsServiceCredentials = new Dictionary<string, Pair<string, string>>();
			foreach ( var windowsServiceNode in document.XPathSelectElements("Configuration/Credentials/WindowsServices/WindowsService") )
			{
				var windowsServiceName = windowsServiceNode.Element("WindowsService");
				var windowsServiceUser = windowsServiceNode.Element("User");
				var windowsServicePassword = windowsServiceNode.Element("Password");
				
				// Same rules as for pools: each entry needs a WindowsService name, a User and a
				// Password, and a repeated name keeps the last entry.
				if ( windowsServiceName == null || windowsServiceUser == null || windowsServicePassword == null )
				{
					continue;
				}
				
				this.SecurelyDecrypt(out var decryptedWindowsServicePassword, windowsServicePassword.Value);
				this.WindowsServiceCredentials[windowsServiceName.Value] = new Pair<string, string>(windowsServiceUser.Value, decryptedWindowsServicePassword);
			}

			this.Variables = new Dictionary<string, string>();
			foreach ( var variable in document.XPathSelectElements("Configuration/Variables/*") )
			{
				// Each child's local name becomes the key and its text the value, so a child named
				// DATABASE_DATASOURCE with text db1 stores that pair; a repeated name keeps the
				// last one.
				this.Variables[variable.Name.LocalName] = variable.Value;
			}

			this.ThumbprintsForWebSite = new Dictionary<string, string>();
			this.ThumbprintsForPort = new Dictionary<string, string>();
			foreach ( var thumbprintEntry in document.XPathSelectElements("Configuration/Thumbprints/Thumbprint") )
			{
				// Type is optional and case-insensitive; a missing Type means WebSite, and any
				// other value is ignored.
				var type = (thumbprintEntry.Element("Type")?.Value ?? "WebSite").ToLowerInvariant();
				if ( type.Equals("website") )
				{
					var site = thumbprintEntry.Element("Site");
					var bindingInformation = thumbprintEntry.Element("BindingInformation");
					var thumbprint = thumbprintEntry.Element("Thumbprint");
					if ( site != null && bindingInformation != null && thumbprint != null )
					{
						// Stored under 'site-binding', the key that GetSiteCertificateThumbprint
						// rebuilds.
						this.ThumbprintsForWebSite[site.Value + "-" + bindingInformation.Value] = thumbprint.Value;
					}
				}
				else if ( type.Equals("port") )
				{
					var port = thumbprintEntry.Element("Port");
					var thumbprint = thumbprintEntry.Element("Thumbprint");
					if ( port != null && thumbprint != null )
					{
						this.ThumbprintsForPort[port.Value] = thumbprint.Value;
					}
				}
			}

			this.SiteTypes = new Dictionary<string, IisSiteType>();
			foreach ( var siteTypeEntry in document.XPathSelectElements("Configuration/SiteTypes/SiteType") )
			{
				var site = siteTypeEntry.Element("Site");
				var siteType = siteTypeEntry.Element("SiteType");
				// Enum.TryParse is case-sensitive here; a value that does not parse is skipped,
				// leaving GetSiteType's NoSsl default.
				if ( site != null && siteType != null && Enum.TryParse(siteType.Value, out IisSiteType type) )
				{
					this.SiteTypes[site.Value] = type;
				}
			}
		}

		private void SecurelyDecrypt(out string decryptedValue, string encryptedValue)
		{
			// Null passes through as null, and a value that cannot be decrypted is returned
			// unchanged, so a plain-text value is used as is.
			var tempValue = encryptedValue;
			if ( tempValue != null )
			{
				TitanCryptString encrypter = new TitanCryptString();
				if ( encrypter.Decrypt(tempValue) )
				{
					tempValue = encrypter.ToString();
				}
			}

			decryptedValue = tempValue;
		}

		private static string ElementValueSafe(XNode document, string xpath)
		{
			// XPathSelectElement returns the first match or null, so a missing element gives null
			// instead of an exception.
			var element = document.XPathSelectElement(xpath);

			return element?.Value;
		}
	}
}

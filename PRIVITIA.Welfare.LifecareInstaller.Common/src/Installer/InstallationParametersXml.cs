/*
 * Stores installer settings in one XML tree whose root is a parameters element, and exposes typed
 * reads and writes over it for the levels beneath that root: general parameters, domains and their
 * subsystems, customers, hosts, server roles, environment public addresses, maintenance jobs and
 * contacts. Each reader builds an XPath query from its arguments and returns the value of the
 * first match, or the caller's default when nothing matches. Each writer first ensures the parent
 * elements exist, then replaces a parameter with the same key or appends a new one. Nothing
 * reaches disk until Save is called. Public addresses may point at other keys through mak
 * references, which GetPublicAddress resolves recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.Common.Security;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
	/// <summary>
	/// Lifecare installation parameter implementation based upon XML.
	/// </summary>
	public class InstallationParametersXml : InstallationParametersBase, IInstallationParameters
	{
		/// <summary>
		/// The single in-memory document that every getter and setter works on; it is set once by
		/// SetParameterSource from each constructor.
		/// </summary>
		private XmlDocument _xmlDoc;
		/// <summary>
		/// Label for where the parameters came from: "memory" for the parameterless constructor,
		/// the URI text for the loading constructor, or whatever the caller passes. It is only
		/// returned by GetParameterSource and is not used to save.
		/// </summary>
		private string _source;

		/// <summary>
		/// Starts from an empty document, which SetParameterSource gives a bare parameters root
		/// element.
		/// </summary>
		public InstallationParametersXml()
		{
			SetParameterSource(new XmlDocument(), "memory");
        }

		/// <summary>
		/// Reads the whole XML document from the URI's stream before any member uses it; the stream
		/// is closed before the root check runs.
		/// </summary>
		public InstallationParametersXml(Uri xmlUri)
		{
			var xmlDoc = new XmlDocument();

			try
			{
				using (var stream = xmlUri.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					xmlDoc.Load(stream);
				}

			}
			catch (Exception ex)
			{
				// Any load failure, such as a missing resource or malformed XML, is rethrown as
				// one exception whose message names the URI and the cause and which keeps the
				// original as inner exception.
				throw new Exception(string.Format("Couldn't load parameters from {0} due to {1}.", xmlUri, ex.Message), ex);
			}

			SetParameterSource(xmlDoc, xmlUri.ToString());
		}

        public InstallationParametersXml(XmlDocument xmlDoc, string source)
        {
            SetParameterSource(xmlDoc, source);
        }

        /// <summary>
        /// Every constructor goes through this method, so every instance holds a document that has
        /// a parameters root element.
        /// </summary>
        private void SetParameterSource(XmlDocument xmlDoc, string source)
        {
            _xmlDoc = xmlDoc;
            _source = source;

            // The root is added only when no /parameters element exists, so an empty document
            // becomes one that the writers below can append into.
            var parametersNodes = _xmlDoc.SelectNodes("/parameters");
            if (parametersNodes == null || parametersNodes.Count == 0)
            {
                var parameters = _xmlDoc.CreateElement("parameters");
                _xmlDoc.AppendChild(parameters);
            }
        }

        /// <summary>
        /// A null or empty path makes Save do nothing, so calling it with no argument writes
        /// nothing.
        /// </summary>
        public void Save(string path = null)
		{
			if (_xmlDoc == null || string.IsNullOrEmpty(path)) return;
			// An existing file is deleted first, so the saved file holds only the current
			// document.
			if (File.Exists(path))
				File.Delete(path);

			// A bare file name has no directory part, so no directory is created and the file is
			// written relative to the working directory.
			var directory = Path.GetDirectoryName(path);
			if (!string.IsNullOrWhiteSpace(directory) && !Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}

			_xmlDoc.Save(path);
		}

		public string GetParameterSource()
        {
            return _source;
        }
		/// <summary>
		/// Names of enabled domains only: the XPath keeps domains whose enabled attribute is
		/// exactly 'true' or is absent, so 'false' and other spellings such as 'True' are left out.
		/// </summary>
		public IEnumerable<string> DomainNames
		{
			get
			{
				IList<string> domainNames = new List<string>();
				// An empty result is returned as an empty list, never null.
				var domainNodes = _xmlDoc.SelectNodes("/parameters/domains/domain[@enabled='true' or not(@enabled)]");


				if (domainNodes == null)
				{
					return domainNames;
				}

				foreach (XmlNode domainNode in domainNodes)
				{
					// Domains without a name attribute, and the wildcard entry named "*", are
					// skipped.
					if (domainNode.Attributes != null
						&& domainNode.Attributes["name"] != null
						&& domainNode.Attributes["name"].Value != "*")
					{
						// When GetSingleDomain returns a non-blank name, only a domain whose name
						// matches it case-insensitively is returned; otherwise every remaining
						// name passes.
						var specificDomain = GetSingleDomain();
						var domainName = domainNode.Attributes["name"].Value;
						if (string.IsNullOrWhiteSpace(specificDomain) || domainName.Equals(specificDomain, StringComparison.InvariantCultureIgnoreCase))
						{
							domainNames.Add(domainName);
						}
					}
				}
				return domainNames;
			}
		}

		/// <summary>
		/// Same filtering as DomainNames, including the "*" and GetSingleDomain checks, but domains
		/// are taken whatever their enabled attribute says.
		/// </summary>
		public IEnumerable<string> AllDomainNames
		{
			get
			{
				List<string> domainNames = new List<string>();
				var domainNodes = _xmlDoc.SelectNodes("/parameters/domains/domain");


				if (domainNodes == null)
				{
					return domainNames;
				}

				foreach (XmlNode domainNode in domainNodes)
				{
					if (domainNode.Attributes != null
						&& domainNode.Attributes["name"] != null
						&& domainNode.Attributes["name"].Value != "*")
					{
						var specificDomain = GetSingleDomain();
						var domainName = domainNode.Attributes["name"].Value;
						if (string.IsNullOrWhiteSpace(specificDomain) || domainName.Equals(specificDomain, StringComparison.InvariantCultureIgnoreCase))
						{
							domainNames.Add(domainName);
						}
					}
				}
				return domainNames;
			}
		}

		/// <summary>
		/// Returns the script lines stored in the domain's impscript or metascript element, or null
		/// when the domain has no such element.
		/// </summary>
		public IEnumerable<string> GetScript(ScriptType type, string domain)
		{
			string scripttype = "";

			if (type.Equals(ScriptType.IMP))
			{
				scripttype = "impscript";
			}
			else if (type.Equals(ScriptType.META))
			{
				scripttype = "metascript";
			}


			// The domain name is put straight into the XPath predicate, so the match is exact and
			// case-sensitive.
			var scriptNodes = _xmlDoc.SelectNodes("/parameters/domains/domain[@name='" + domain + "']/" + scripttype);
			if (scriptNodes != null)
			{
				foreach (var node in scriptNodes)
				{
					// Text is split only on CRLF and each line is trimmed. Blank lines stay in the
					// result as empty strings.
					var scripts = Regex.Split(((XmlNode)node).InnerText, "\r\n");

					for (int i = 0; i < scripts.Length; i++)
					{
						scripts[i] = scripts[i].Trim();

					}
					// Only the first matching script element is used; any later ones for the same
					// domain are ignored.
					return scripts;
				}


			}
			return null;
		}

		public void AddPublicAddress(SubSystem system, string key, string value)
		{
            // Create the required sub-nodes. The public addresses are stored in a separate environment section.
            var subSystem = system.ToString().ToLower();
            var environmentNode = _xmlDoc.SelectSingleNode("/parameters/environment");
            if (environmentNode == null)
            {
                environmentNode = _xmlDoc.CreateElement("environment");
                _xmlDoc.SelectSingleNode("parameters").AppendChild(environmentNode);
            }

            // The subsystem is stored under its lowercase enum name, the same form
            // GetPublicAddresses queries with.
            var subSystemNode = _xmlDoc.SelectSingleNode("/parameters/environment/system[@name='" + subSystem + "']");
			if (subSystemNode == null)
			{
				var nameAttribute = _xmlDoc.CreateAttribute("name");
				nameAttribute.Value = subSystem;

				subSystemNode = _xmlDoc.CreateElement("system");
				subSystemNode.Attributes.Append(nameAttribute);

				environmentNode.AppendChild(subSystemNode);
            }

            // Keys are matched case-sensitively inside the one subsystem, so a key that differs
            // only in case gets a second entry.
            var publicAddressNode = subSystemNode.SelectSingleNode("publicaddress[@key='" + key + "']");
            if (publicAddressNode == null)
            {
                // Create the attributes
				var keyAttribute = _xmlDoc.CreateAttribute("key");
				keyAttribute.Value = key;

                var valueAttribute = _xmlDoc.CreateAttribute("value");
                valueAttribute.Value = value;

                // Create the parameter
                publicAddressNode = _xmlDoc.CreateElement("publicaddress");
                publicAddressNode.Attributes.Append(keyAttribute);
                publicAddressNode.Attributes.Append(valueAttribute);

				subSystemNode.AppendChild(publicAddressNode);
			}
            else
            {
                // An existing entry keeps its position and only its value attribute changes.
                publicAddressNode.Attributes["value"].Value = value;
            }

        }

		/// <summary>
		/// Lists every public address of one subsystem in document order; an empty list is returned
		/// when there are none.
		/// </summary>
		public IEnumerable<PublicAddress> GetPublicAddresses(SubSystem system)
		{
			List<PublicAddress> publicAddresses = new List<PublicAddress>();
			var publicAddressNodes = _xmlDoc.SelectNodes("/parameters/environment/system[@name='" + system.ToString().ToLower() + "']/publicaddress");

			if (publicAddressNodes != null)
			{
				foreach (XmlNode node in publicAddressNodes)
				{
					try
					{
                        // Missing key or value attributes become null properties instead of
                        // dropping the entry.
                        var publicAddress = new PublicAddress
                        {
                            Key = node.Attributes?["key"]?.Value,
                            Value = node.Attributes?["value"]?.Value
                        };

                        publicAddresses.Add(publicAddress);
					}
					catch (NullReferenceException)
					{
					}
				}
			}

			return publicAddresses;
		}

		/// <summary>
		/// Starts a lookup with an empty case-insensitive visited set, which guards the recursion
		/// below against reference cycles.
		/// </summary>
		public string GetPublicAddress(string key)
		{
			return GetPublicAddress(key, new HashSet<string>(StringComparer.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// Resolves a key to its address across all subsystems. A plain value is returned
		/// unchanged, while a value with the mak scheme names another key in its host part and is
		/// rewritten with that key's resolved scheme, host and port.
		/// </summary>
		private string GetPublicAddress(string key, HashSet<string> visited)
		{
			// an address chain that leads back to a key already visited is not resolved
			if (!visited.Add(key))
				return string.Empty;

            // Return the public address by the provided key
            var publicAddressNodes = _xmlDoc.SelectNodes("/parameters/environment/system[@name]/publicaddress[@key='" + key + "']");

            // The query covers every subsystem, so the first matching entry with a non-blank value
            // wins; blank values are skipped so a later entry can supply the address.
            if (publicAddressNodes != null)
			{
				foreach (XmlNode node in publicAddressNodes)
				{
					try
					{
                        var publicAddress = node.Attributes?["value"]?.Value;
                        // A blank value moves on to the next matching node; when none is left the
                        // method returns an empty string.
                        if (string.IsNullOrWhiteSpace(publicAddress))
                            continue;

                        Uri mak;
                        // A value that is not an absolute URI, such as a bare host name, is
                        // returned as it is.
                        if (!Uri.TryCreate(publicAddress, UriKind.Absolute, out mak))
                            return publicAddress;

                        // Only the mak scheme is treated as a reference; any other absolute URI is
                        // a final address.
                        if (!mak.Scheme.Equals("mak", StringComparison.InvariantCultureIgnoreCase))
                            return publicAddress;
                        
                        var index = publicAddress.IndexOf(mak.Host, StringComparison.InvariantCultureIgnoreCase);
                        var refKey = publicAddress.Substring(index, mak.Host.Length);

                        // The referenced key is resolved with the same visited set. In a cycle
                        // such as A to B and back to A, the repeated A yields an empty string, so
                        // B returns its own mak value unchanged.
                        var actualPublicAddress = GetPublicAddress(refKey, visited);
                        if (string.IsNullOrWhiteSpace(actualPublicAddress))
                            return publicAddress;

                        Uri resolved;
                        // The mak value is kept when the referenced key has no value or resolves
                        // to something that is not an absolute URI.
                        if (!Uri.TryCreate(actualPublicAddress, UriKind.Absolute, out resolved))
                            return publicAddress;
                        // Path and query of the mak address are kept, while scheme and host come
                        // from the resolved address.
                        var makBuilder = new UriBuilder(publicAddress)
                        {
                            Scheme = resolved.Scheme,
                            Host = resolved.Host
                        };

                        // The port is copied only when it is not the default for the resolved
                        // scheme; otherwise the builder keeps the port taken from the mak address.
                        if (!resolved.IsDefaultPort)
                            makBuilder.Port = resolved.Port;

                        return makBuilder.ToString();
                    }
                    catch (NullReferenceException)
					{
						// In case no value is provided for the specified key
					}
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Builds the RabbitMQ settings from general parameters, filling in defaults for keys that
		/// are absent.
		/// </summary>
		public RabbitMqConfiguration GetRabbitMqConfiguration()
		{
			var encryptedPassword = new TitanCryptString();
            // The stored password is decrypted before use; a missing key decrypts the empty
            // string.
            encryptedPassword.Decrypt(GetValue("RabbitMqWelfarePassword", "") ?? string.Empty);

			// The default host is a mak reference to the ApplicationBase key, the form
			// GetPublicAddress resolves. UseTls is parsed with Convert.ToBoolean, so the stored
			// text must read as True or False in any casing.
			return new RabbitMqConfiguration()
			{
				HostName = GetValue("RabbitMqHostName", "mak://ApplicationBase"),
				UseTls = Convert.ToBoolean(GetValue("RabbitMqUseTls", "False")),
				WelfareVirtualHostName = GetValue("RabbitMqWelfareVirtualHostName", "welfare"),
				WelfareUserName = GetValue("RabbitMqWelfareUserName", "lifecare"),
				WelfarePassword = encryptedPassword.ToString()
			};
		}

		public void AddRabbitMqConfiguration(RabbitMqConfiguration rabbitMqConfiguration)
		{
			// All four string settings must be non-empty; otherwise nothing is written and earlier
			// stored values stay as they are.
			if (string.IsNullOrEmpty(rabbitMqConfiguration.HostName) ||
				string.IsNullOrEmpty(rabbitMqConfiguration.WelfareVirtualHostName) ||
				string.IsNullOrEmpty(rabbitMqConfiguration.WelfareUserName) ||
				string.IsNullOrEmpty(rabbitMqConfiguration.WelfarePassword))
			{
				// Don't add an RabbitMQ configuration if not all properties are set
				return;
			}

            var encryptedPassword = new TitanCryptString();
            encryptedPassword.Encrypt(rabbitMqConfiguration.WelfarePassword ?? string.Empty);

            // Each setting goes through AddValue, so existing keys are replaced in place. UseTls
            // is written as "True" or "False", which GetRabbitMqConfiguration reads back, and the
            // password is stored only in encrypted form.
            AddValue("RabbitMqHostName", rabbitMqConfiguration.HostName);
			AddValue("RabbitMqUseTls", rabbitMqConfiguration.UseTls.ToString());
			AddValue("RabbitMqWelfareVirtualHostName", rabbitMqConfiguration.WelfareVirtualHostName);
			AddValue("RabbitMqWelfareUserName", rabbitMqConfiguration.WelfareUserName);
			AddValue("RabbitMqWelfarePassword", encryptedPassword.ToString());
		}

		#region IInstallationParameters members

		/// <summary>
		/// Checks if the subsystem is enabled in any of the domains on the host.
		/// </summary>
		/// <param name="subSystem">IIS, SYS, MAK, etc.</param>
		/// <param name="hostname">Ignored. Included for interface comformity. </param>
		/// <returns>true if the subsystem is enabled, otherwise false.</returns>
		public bool IsEnabled(SubSystem subSystem, string hostname)
		{
			// True as soon as one domain returned by DomainNames (enabled, non-wildcard and
			// matching any single-domain restriction) has the subsystem enabled.
			return DomainNames.Any(domain => IsEnabledDomain(domain, subSystem, hostname));
		}

		public bool IsEnabledDomain(string domainId)
		{
			// A domain counts as enabled when its enabled attribute is exactly 'true' or is
			// missing.
			XmlNodeList domainNodes = _xmlDoc.SelectNodes("/parameters/domains/domain[@name='" + domainId + "' and (@enabled='true' or not(@enabled))]");


            return domainNodes != null && domainNodes.Count > 0;
		}

		public bool IsEnabledDomain(string domainId, SubSystem subSystem, string hostname = null)
		{
			// A hidden subsystem reports false whatever the XML says.
			if (IsSubSystemHidden(subSystem)) //This should only be used to hide subsyst  in the GUI
			{
				return false;
			}

			var subSystemString = subSystem.ToString().ToLower();
			// The subsystem must have a system element under the domain; a missing element means
			// disabled, and a present one is enabled unless its enabled attribute says otherwise.
			// The hostname argument plays no part in this check.
			XmlNodeList subSystemNodes = _xmlDoc.SelectNodes("/parameters/domains/domain[@name='" + domainId + "']" +
											   "/system[@name='" + subSystemString + "' and (@enabled='true' or not(@enabled))]");
            
            return subSystemNodes != null && subSystemNodes.Count > 0;
		}

		/// <summary>
		/// Sets a general parameter directly under the root, replacing an existing parameter with
		/// the same key.
		/// </summary>
		public void AddValue(string key, string value)
		{
			XmlElement parameter = CreateParameterNode(key, value);

			// Looks up parameters elements anywhere in the document by tag name; the first in
			// document order, the root, becomes the parent.
			XmlNodeList parentNodes = _xmlDoc.GetElementsByTagName("parameters");

			if (parentNodes.Count > 0)
			{
				XmlNodeList nodeExsists = _xmlDoc.SelectNodes("/parameters/parameter[@key='" + key + "']");

				// ReplaceChild puts the new element where the old one was, so the document order
				// stays the same. Only the first duplicate key is replaced.
				if (nodeExsists.Count > 0)
				{
					parentNodes[0].ReplaceChild(parameter, nodeExsists[0]);
					return;
				}
				
                parentNodes[0].AppendChild(parameter);
			}
        }

		/// <summary>
		/// Gets the values for general parameters
		/// </summary>
		/// <returns>values as a key-value pair</returns>
		public IEnumerable<KeyValuePair<string, string>> GetValues()
		{
			// Every general parameter must carry both key and value attributes. The pairs are
			// built lazily, each time the result is enumerated.
			return _xmlDoc.SelectNodes("/parameters/parameter")
						  .Cast<XmlNode>()
						  .Select(node =>
									new KeyValuePair<string, string>(node.Attributes["key"].Value,
										node.Attributes["value"].Value)
								 );
		}

		/// <summary>
		/// Sets a parameter directly under a domain. Unlike the host, customer and role writers, it
		/// does not create the domain, so an unknown domainId leaves the document unchanged.
		/// </summary>
		public void AddDomainValue(string domainId, string key, string value)
		{
			XmlElement parameter = CreateParameterNode(key, value);

			XmlNodeList parentNodes = _xmlDoc.SelectNodes("/parameters/domains/domain[@name='" + domainId + "']");

			if (parentNodes.Count > 0)
			{
				XmlNodeList nodeExsists =
					_xmlDoc.SelectNodes("/parameters/domains/domain[@name='" + domainId + "']/parameter[@key='" +
										key + "']");
				if (nodeExsists.Count > 0)
					parentNodes[0].ReplaceChild(parameter, nodeExsists[0]);
				else
					parentNodes[0].AppendChild(parameter);
			}
		}

		public void AddDomainValue(string domainId, SubSystem subSystem, string key, string value)
		{
			// Ensures the system element exists without changing its enabled state, so the
			// parameter has a parent whenever the domain itself exists.
			AddSubSystemNode(domainId, subSystem);
			XmlElement parameter = CreateParameterNode(key, value);

			XmlNodeList parentNodes =
				_xmlDoc.SelectNodes("/parameters/domains/domain[@name='" + domainId + "']" + "/system[@name='" +
									subSystem.ToString().ToLower() + "']");

			if (parentNodes.Count > 0)
			{
				XmlNodeList nodeExsists =
					_xmlDoc.SelectNodes("/parameters/domains/domain[@name='" + domainId + "']" + "/system[@name='" +
										subSystem.ToString().ToLower() + "']" + "/parameter[@key='" + key + "']");
				if (nodeExsists.Count > 0)
					parentNodes[0].ReplaceChild(parameter, nodeExsists[0]);
				else
					parentNodes[0].AppendChild(parameter);
			}
		}

		public void AddCustomerValue(string customerName, string key, string value)
		{
			// Creates the customer first, so this writer always has a parent element.
			AddCustomer(customerName);
			XmlElement parameter = CreateParameterNode(key, value);

			XmlNodeList parentNodes =
				_xmlDoc.SelectNodes("/parameters/customers/customer[@name='" + customerName + "']");

			if (parentNodes.Count > 0)
			{
				XmlNodeList nodeExsists =
					_xmlDoc.SelectNodes("/parameters/customers/customer[@name='" + customerName + "']" +
										"/parameter[@key='" + key + "']");
				if (nodeExsists.Count > 0)
					parentNodes[0].ReplaceChild(parameter, nodeExsists[0]);
				else
					parentNodes[0].AppendChild(parameter);
			}
		}

		/// <summary>
		/// Adds a customer element with the given name unless one already exists, creating the
		/// customers container under the root when needed.
		/// </summary>
		private void AddCustomer(string customerName)
		{

			XmlNodeList customerNodes =
				  _xmlDoc.SelectNodes("/parameters/customers/customer[@name='" + customerName + "']");
			if (customerNodes != null && customerNodes.Count > 0)
			{
				return;
			}

			XmlNode customers;


			// The container is found by tag name anywhere in the document, and the first one is
			// used.
			XmlNodeList customersNodes = _xmlDoc.GetElementsByTagName("customers");

			if (customersNodes.Count == 0)
			{
				XmlNodeList parameters = _xmlDoc.GetElementsByTagName("parameters");
				customers = _xmlDoc.CreateElement("customers");

				parameters[0].AppendChild(customers);
			}
			else
			{
				customers = customersNodes[0];
			}

			XmlAttribute nameAttribute = _xmlDoc.CreateAttribute("name");
			nameAttribute.Value = customerName;



			XmlElement customer = _xmlDoc.CreateElement("customer");
			customer.Attributes.Append(nameAttribute);
			customers.AppendChild(customer);
		}

		/// <summary>
		/// Sets the enabled attribute of the first domain with this name to "true" or "false",
		/// adding the attribute if needed. An unknown domain is ignored.
		/// </summary>
		public void EnableDomain(string domainId, bool enable)
		{
			XmlNodeList domainNodes =
				  _xmlDoc.SelectNodes("/parameters/domains/domain[@name='" + domainId + "']");
			if (domainNodes != null && domainNodes.Count > 0)
			{


				XmlNode domain = domainNodes[0];
				if (domain != null)
				{
					XmlAttribute enabled = domain.Attributes["enabled"];


					// Writing "true" explicitly has the same effect for readers as leaving the
					// attribute out.
					if (enabled == null)
					{
						enabled = _xmlDoc.CreateAttribute("enabled");
						enabled.Value = enable ? "true" : "false";
						domain.Attributes.Append(enabled);
					}
					else
					{
						enabled.Value = enable ? "true" : "false";
					}
				}
			}
		}

		/// <summary>
		/// Registers a domain under /parameters/domains, creating the container when needed and not
		/// adding the name twice. It then always sets the domain's MetaDomain parameter.
		/// </summary>
		public void AddDomainName(string domainId, string metaDomainId, string culture = null)
		{
			XmlAttribute nameAttribute = _xmlDoc.CreateAttribute("name");
			nameAttribute.Value = domainId;

			XmlNode domain = _xmlDoc.CreateElement("domain");
			domain.Attributes.Append(nameAttribute);

			XmlNodeList parametersNodes = _xmlDoc.GetElementsByTagName("parameters");
			if (parametersNodes.Count > 0)
			{
				XmlNodeList domainsNodes = _xmlDoc.SelectNodes("/parameters/domains");
				if (domainsNodes.Count == 0)
				{
					parametersNodes[0].AppendChild(_xmlDoc.CreateElement("domains"));
				}

				domainsNodes = _xmlDoc.SelectNodes("/parameters/domains");

				if (domainsNodes.Count > 0)
				{
					// The duplicate check is an exact, case-sensitive comparison of names.
					if (_xmlDoc.SelectNodes("/parameters/domains/domain[@name='" + domainId + "']").Count == 0) // don't duplicate domain name
						domainsNodes[0].AppendChild(domain);

					// Runs even when the domain already existed, so calling again replaces its
					// MetaDomain value.
					AddDomainValue(domainId, "MetaDomain", metaDomainId);
				}
			}
		}

		public void AddSubSystem(string domain, SubSystem subSystem, bool enabled)
		{
			AddSubSystemNode(domain, subSystem, enabled);
		}

		/// <summary>
		/// Creates or updates a domain's system element. With enabled null, a missing element is
		/// added and an existing one is left alone. With false, a missing element is not created,
		/// because absence already reads as disabled. With true, a missing element is added without
		/// an attribute.
		/// </summary>
		private void AddSubSystemNode(string domain, SubSystem subSystem, bool? enabled = null)
		{
			XmlAttribute nameAttribute = _xmlDoc.CreateAttribute("name");
			nameAttribute.Value = subSystem.ToString().ToLower();

			XmlElement system = _xmlDoc.CreateElement("system");
			system.Attributes.Append(nameAttribute);


			XmlNodeList domainNodes =
				_xmlDoc.SelectNodes("/parameters/domains/domain[@name='" + domain + "']");

			if (domainNodes != null && domainNodes.Count > 0)
			{


				XmlNodeList systemNodes = _xmlDoc.SelectNodes("/parameters/domains/domain[@name='" + domain + "']" + "/system[@name='" +
										subSystem.ToString().ToLower() + "']");

				if (systemNodes == null)
				{
					return;
				}

				// Nothing is done when the domain itself does not exist.
				if (systemNodes.Count == 0)
				{
					// Skipping the node for false relies on IsEnabledDomain treating a missing
					// system element as disabled.
					if (enabled.HasValue && !enabled.Value)
					{
						return;
					}

					domainNodes[0].AppendChild(system);
				}
				else if (enabled.HasValue)
				{
					// Only an explicit enabled value changes an existing element; null leaves it
					// as found.
					var node = systemNodes[0];
					var enabledAttribute = node.Attributes["enabled"];

					if (enabledAttribute == null)
					{
						// A missing attribute already means enabled, so true adds nothing and
						// false adds enabled="false".
						if (enabled.Value)
						{
							return;
						}
						enabledAttribute = _xmlDoc.CreateAttribute("enabled");
						enabledAttribute.Value = "false";
						node.Attributes.Append(enabledAttribute);
					}
					else
					{
						enabledAttribute.Value = enabled.Value ? "true" : "false";
					}
				}
			}
		}

		/// <summary>
		/// Returns the value of the first general parameter with the key, or defaultValue when none
		/// exists.
		/// </summary>
		public string GetValue(string key, string defaultValue = "")
		{
			XmlNodeList nodes = _xmlDoc.SelectNodes("/parameters/parameter[@key='" + key + "']");

			// The loop returns on its first pass, so only the first match is read.
			foreach (XmlNode node in nodes)
			{
				return node.Attributes["value"].Value;
			}

			return defaultValue;
		}

		public string GetDomainValue(string domainId, string key, string defaultValue = "")
		{
			XmlNodeList nodes =
				_xmlDoc.SelectNodes("/parameters/domains/domain[@name='" + domainId + "']" + "/parameter[@key='" + key +
									"']");

			if (nodes != null)
			{
				foreach (XmlNode node in nodes)
				{
					return node.Attributes["value"].Value;
				}
			}

			return defaultValue;
		}


		/// <summary>
		/// Gets the values for domain parameters
		/// </summary>
		/// <param name="domainId"></param>
		/// <returns>values as a key-value pair</returns>
		public IEnumerable<KeyValuePair<string, string>> GetDomainValues(string domainId)
		{
			XmlNodeList nodes = _xmlDoc.SelectNodes("/parameters/domains/domain[@name='" + domainId + "']" + "/parameter");

			return nodes == null
				? Enumerable.Empty<KeyValuePair<string, string>>()
				: nodes.Cast<XmlNode>()
					   .Select(node =>
								new KeyValuePair<string, string>(node.Attributes["key"].Value,
									node.Attributes["value"].Value));
		}

		public string GetDomainValue(string domainId, SubSystem subSystem, string key, string defaultValue = "")
		{
			// The domain actually queried is whatever GetDomainToReadFrom returns for this key and
			// subsystem, which may differ from the domainId passed in.
			domainId = InstallationParametersUtil.GetDomainToReadFrom(this, domainId, subSystem, key);

			XmlNodeList nodes = _xmlDoc.SelectNodes("/parameters/domains/domain[@name='" + domainId + "']" +
													"/system[@name='" +
													subSystem.ToString().ToLower() + "']" + "/parameter[@key='" + key +
													"']");

			if (nodes != null)
			{
				foreach (XmlNode node in nodes)
				{
					return node.Attributes["value"].Value;
				}
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets values for domain parameters in fhe subsystem
		/// </summary>
		/// <param name="domainId"></param>
		/// <param name="subSystem"></param>
		/// <returns>values as a key-value pair</returns>
		public IEnumerable<KeyValuePair<string, string>> GetDomainValues(string domainId, SubSystem subSystem)
		{
			XmlNodeList nodes =
				_xmlDoc.SelectNodes("/parameters/domains/domain[@name='" + domainId + "']" + "/system[@name='" +
									subSystem.ToString().ToLower() + "']" + "/parameter");

			return nodes == null
				? Enumerable.Empty<KeyValuePair<string, string>>()
				: nodes.Cast<XmlNode>()
					   .Select(node =>
								new KeyValuePair<string, string>(node.Attributes["key"].Value,
									node.Attributes["value"].Value));
		}

		public string GetCustomerValue(string customerName, string key, string defaultValue = "")
		{
			XmlNodeList nodes =
				_xmlDoc.SelectNodes("/parameters/customers/customer[@name='" + customerName + "']" + "/parameter[@key='" +
									key + "']");

			if (nodes != null)
			{
				foreach (XmlNode node in nodes)
				{
					return node.Attributes["value"].Value;
				}
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets the values for customer parameters
		/// </summary>
		/// <param name="customerName"></param>
		/// <returns>values as a key-value pair</returns>
		public IEnumerable<KeyValuePair<string, string>> GetCustomerValues(string customerName)
		{
			XmlNodeList nodes =
				_xmlDoc.SelectNodes("/parameters/customers/customer[@name='" + customerName + "']" + "/parameter");

			return nodes == null
				? Enumerable.Empty<KeyValuePair<string, string>>()
				: nodes.Cast<XmlNode>()
					   .Select(node =>
								new KeyValuePair<string, string>(node.Attributes["key"].Value,
									node.Attributes["value"].Value));
		}

		/// <summary>
		/// Gets the configured host names
		/// </summary>
		public IEnumerable<string> HostNames
		{
			// Returns the host names in document order, read lazily when the result is enumerated;
			// every host element needs a name attribute.
			get
			{
				XmlNodeList nodes =
					_xmlDoc.SelectNodes("/parameters/hosts/host");

				return nodes == null
					? Enumerable.Empty<string>()
					: nodes.Cast<XmlNode>()
						   .Select(node => node.Attributes["name"].Value);
			}
        }

		/// <summary>
		/// Gets the configured customer names
		/// </summary>
		public IEnumerable<string> CustomerNames
		{
			get
			{
				XmlNodeList nodes =
					_xmlDoc.SelectNodes("/parameters/customers/customer");

				return nodes == null
					? Enumerable.Empty<string>()
					: nodes.Cast<XmlNode>()
						   .Select(node => node.Attributes["name"].Value);
            }
        }

		/// <summary>
		/// Adds a host parameter to the parameter xml.
		/// </summary>
		/// <param name="hostname">servers host name</param>
		/// <param name="key">parameter key</param>
		/// <param name="value">parameter value</param>
		public void AddHostValue(string hostname, string key, string value)
		{
			// Creates the host first, so the parameter always has a parent element.
			AddHost(hostname);
			XmlElement parameter = CreateParameterNode(key, value);

			XmlNodeList parentNodes = _xmlDoc.SelectNodes("/parameters/hosts/host[@name='" + hostname + "']");

			if (parentNodes != null && parentNodes.Count > 0)
			{
				XmlNodeList nodeExsists = _xmlDoc.SelectNodes("/parameters/hosts/host[@name='" + hostname + "']/parameter[@key='" + key + "']");

				if (nodeExsists != null && nodeExsists.Count > 0)
				{
					parentNodes[0].ReplaceChild(parameter, nodeExsists[0]);
				}
				else
				{
					parentNodes[0].AppendChild(parameter);
				}
			}
		}

		/// <summary>
		/// Adds a host to the xml.
		/// Does not write the host if it allready exists.
		/// </summary>
		/// <param name="hostname"></param>
		private void AddHost(string hostname)
		{
			// Returns early when the host exists, so each host name appears at most once (compared
			// case-sensitively).
			XmlNodeList hostNodes = _xmlDoc.SelectNodes("/parameters/hosts/host[@name='" + hostname + "']");
			if (hostNodes != null && hostNodes.Count > 0)
				return;

			XmlNode hosts;

			XmlNodeList hostsNodes = _xmlDoc.GetElementsByTagName("hosts");

			if (hostsNodes.Count == 0)
			{
				XmlNodeList parameters = _xmlDoc.GetElementsByTagName("parameters");
				hosts = _xmlDoc.CreateElement("hosts");
				parameters[0].AppendChild(hosts);
			}
			else
			{
				hosts = hostsNodes[0];
			}

			XmlAttribute nameAttribute = _xmlDoc.CreateAttribute("name");
			nameAttribute.Value = hostname;

			XmlElement host = _xmlDoc.CreateElement("host");
			host.Attributes.Append(nameAttribute);
			hosts.AppendChild(host);
		}

		/// <summary>
		/// Add role key/value
		/// </summary>
		public void AddRoleValue(ServerRole serverRole, string key, string value)
		{
			// Rejects ServerRole values that are not a single defined member before they are
			// turned into element names.
			ValidateServerRoleParameter(serverRole);
			AddRole(serverRole);
			var roleElement = CreateParameterNode(key, value);

			// Roles are stored under the enum's ToString name, which is the same text used in
			// every role query.
			var parentNodes = _xmlDoc.SelectNodes($"/parameters/roles/role[@name='{serverRole}']");

			if (parentNodes != null && parentNodes.Count > 0)
			{
				var nodeExsists = _xmlDoc.SelectNodes($"/parameters/roles/role[@name='{serverRole}']/parameter[@key='{key}']");
				if (nodeExsists != null && nodeExsists.Count > 0)
				{
					parentNodes[0].ReplaceChild(roleElement, nodeExsists[0]);
				}
				else
				{
					parentNodes[0].AppendChild(roleElement);
				}
			}
		}

		/// <summary>
		/// Adds a role node to the xml.
		/// Does not write the role if it allready exists.
		/// </summary>
		private void AddRole(ServerRole serverRole)
		{
			// Same get-or-create pattern as AddHost and AddCustomer: find the role, otherwise
			// create the roles container under the first parameters element and append the role
			// there.
			var roleNodes = _xmlDoc.SelectNodes($"/parameters/roles/role[@name='{serverRole}']");
			if (roleNodes != null && roleNodes.Count > 0)
				return;

			XmlNode rolesNode;
			var rolesNodes = _xmlDoc.GetElementsByTagName("roles");

			if (rolesNodes.Count == 0)
			{
				var parameters = _xmlDoc.GetElementsByTagName("parameters");
				rolesNode = _xmlDoc.CreateElement("roles");
				parameters[0].AppendChild(rolesNode);
			}
			else
			{
				rolesNode = rolesNodes[0];
			}

			XmlAttribute nameAttribute = _xmlDoc.CreateAttribute("name");
			nameAttribute.Value = serverRole.ToString();

			XmlElement role = _xmlDoc.CreateElement("role");
			role.Attributes.Append(nameAttribute);
			rolesNode.AppendChild(role);
		}

		/// <summary>
		/// Creates a detached parameter element with key and value attributes; the caller decides
		/// where it is inserted or which element it replaces.
		/// </summary>
		private XmlElement CreateParameterNode(string key, string value)
		{
			var keyAttribute = _xmlDoc.CreateAttribute("key");
			keyAttribute.Value = key;

			var valueAttribute = _xmlDoc.CreateAttribute("value");
			valueAttribute.Value = value;

			var parameter = _xmlDoc.CreateElement("parameter");
			parameter.Attributes.Append(keyAttribute);
			parameter.Attributes.Append(valueAttribute);

			return parameter;
		}

		/// <summary>
		/// Returns the value for a host
		/// </summary>
		/// <param name="hostname">servers host name</param>
		/// <param name="key">parameter key</param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public string GetHostValue(string hostname, string key, string defaultValue = "")
		{
			// Returns the first matching host parameter's value, or defaultValue when the host or
			// key is missing.
			XmlNodeList nodes = _xmlDoc.SelectNodes("/parameters/hosts/host[@name='" + hostname + "']/parameter[@key='" + key + "']");
			if (nodes != null)
			{
				foreach (XmlNode node in nodes)
				{
					return node.Attributes["value"].Value;
				}
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets the values for host parameters
		/// </summary>
		/// <param name="hostname">host name</param>
		/// <returns>values as a key-value pair</returns>
		public IEnumerable<KeyValuePair<string, string>> GetHostValues(string hostname)
		{
			XmlNodeList nodes = _xmlDoc.SelectNodes("/parameters/hosts/host[@name='" + hostname + "']/parameter");
			if (nodes == null)
				return Enumerable.Empty<KeyValuePair<string, string>>();

			return nodes.Cast<XmlNode>()
					.Select(node =>
						new KeyValuePair<string, string>(node.Attributes["key"].Value,
							node.Attributes["value"].Value));
		}

		/// <summary>
		/// Gets the value for the inspecified key from role tag in parameters.xml
		/// </summary>
		/// <param name="serverRole">ServerRole</param>
		/// <param name="key">parameter key</param>
		/// <param name="defaultValue">parameter value</param>
		public string GetRoleValue(ServerRole serverRole, string key, string defaultValue = "")
		{
			ValidateServerRoleParameter(serverRole);
			XmlNodeList nodes = _xmlDoc.SelectNodes($"/parameters/roles/role[@name='{serverRole}']/parameter[@key='{key}']");
			if (nodes != null)
			{
				foreach (XmlNode node in nodes)
				{
					return node.Attributes["value"].Value;
				}
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets the all values from the role tag in parameters.xml
		/// </summary>
		/// <param name="serverRole"></param>
		/// <returns></returns>
		public IEnumerable<KeyValuePair<string, string>> GetRoleValues(ServerRole serverRole)
		{
			ValidateServerRoleParameter(serverRole);
			XmlNodeList nodes = _xmlDoc.SelectNodes($"/parameters/roles/role[@name='{serverRole}']/parameter");
			if (nodes == null)
				return Enumerable.Empty<KeyValuePair<string, string>>();

			return nodes.Cast<XmlNode>()
					.Select(node =>
						new KeyValuePair<string, string>(node.Attributes["key"].Value,
							node.Attributes["value"].Value));
		}

		public string GetMaintenanceJobParameter(string job, string key)
		{
			return GetMaintenanceJobParameter(job, key, "");
		}

		/// <summary>
		/// Reads a parameter of a named maintenance job, returning defaultValue when the job or the
		/// key is absent.
		/// </summary>
		public string GetMaintenanceJobParameter(string job, string key, string defaultValue)
		{

			XmlNodeList nodes = _xmlDoc.SelectNodes("/parameters/maintenance/job[@name='" + job + "']/parameter[@key='" + key + "']");
			foreach (XmlNode node in nodes)
			{
				return node.Attributes["value"].Value;
			}
			return defaultValue;
		}

		public bool DoMaintenanceJobExist(string job)
		{
			// True when at least one job element has this exact name.
			XmlNodeList nodes = _xmlDoc.SelectNodes("/parameters/maintenance/job[@name='" + job + "']");
			if (nodes.Count > 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Collects the email attributes of top-level contacts in document order. Contacts without
		/// an email attribute fail in the lookup and are skipped by the catch.
		/// </summary>
		public IEnumerable<string> GetEmails()
		{
			List<string> emails = new List<string>();
			XmlNodeList emailNodes = _xmlDoc.SelectNodes("/parameters/contacts/contact");

			foreach (XmlNode node in emailNodes)
			{
				try
				{
					string email = node.Attributes["email"].Value;
					// Duplicates are removed with a case-sensitive comparison, so the same address
					// in different case is listed twice.
					if (!emails.Contains(email))
					{
						emails.Add(email);
					}
				}
				catch (NullReferenceException)
				{
					//Noting to do here.	
				}
			}

			return emails;
		}

		public IEnumerable<string> GetEmails(string installer)
		{
			List<string> emails = new List<string>();
			XmlNodeList emailNodes = _xmlDoc.SelectNodes("/parameters/contacts/installer[@name='" + installer + "']/contact");

			foreach (XmlNode node in emailNodes)
			{
				try
				{
					string email = node.Attributes["email"].Value;
					if (!emails.Contains(email))
					{
						emails.Add(email);
					}
				}
				catch (NullReferenceException)
				{
					//Noting to do here.	
				}
			}

			return emails;
		}

		/// <summary>
		/// Writes the InstallationType general parameter; a null or empty type changes nothing.
		/// </summary>
		public void SetInstallationType(string installationType)
		{
			if (string.IsNullOrEmpty(installationType))
			{
				return;
			}

			XmlNodeList parameters = _xmlDoc.SelectNodes("/parameters/parameter");
			bool installationTypeFound = false;

			foreach (XmlNode parameter in parameters)
			{
				if (parameter.Attributes["key"].Value == "InstallationType")
				{
					//Istallation type found, add to value
					XmlAttribute valueAttribute = _xmlDoc.CreateAttribute("value");
					valueAttribute.Value = installationType;
					// Appending an attribute whose name is already present replaces the old value
					// attribute, so this works as an update.
					parameter.Attributes.Append(valueAttribute);
					installationTypeFound = true;
					break;
				}
			}

			//if Installation was not found, we have to create the value "manually".
			if (!installationTypeFound)
			{
				// With no existing InstallationType, a new parameter is appended under the root,
				// just as AddValue would do.
				XmlNode parameter = _xmlDoc.CreateElement("parameter");
				XmlAttribute keyAttribute = _xmlDoc.CreateAttribute("key");
				keyAttribute.Value = "InstallationType";
				parameter.Attributes.Append(keyAttribute);
				XmlAttribute valueAttribute = _xmlDoc.CreateAttribute("value");
				valueAttribute.Value = installationType;
				parameter.Attributes.Append(valueAttribute);
				_xmlDoc.SelectSingleNode("/parameters").AppendChild(parameter);
			}

		}

		/// <summary>
		/// Marks every domain's system element whose name appears in the array, compared
		/// case-insensitively, with enabled="false"; an empty array returns at once.
		/// </summary>
		public void DisableSystems(string[] systems)
		{
			if (systems.Length == 0)
			{
				return;
			}

			var subSystemNodes = _xmlDoc.SelectNodes("/parameters/domains/domain/system");

			if (subSystemNodes == null)
			{
				return;
			}

			foreach (XmlNode subSystemNode in subSystemNodes)
			{
				if (subSystemNode.Attributes != null && systems.Contains(subSystemNode.Attributes["name"].InnerText, StringComparer.OrdinalIgnoreCase))
				{
					var enabled = _xmlDoc.CreateAttribute("enabled");
					enabled.Value = "false";
					// Appending replaces any existing enabled attribute, so enabled="true" is
					// overwritten as well.
					subSystemNode.Attributes.Append(enabled);
				}
			}
		}
		#endregion

		/// <summary>
		/// Checks that serverRole is one of enum from ServerRole. 
		/// Can't be e.g. ServerRole.UI | ServerRole.BI.
		/// </summary>
		/// <exception cref="Exception">If exception is thrown</exception>
		private void ValidateServerRoleParameter(ServerRole serverRole)
		{
			// IsDefined rejects combined or undefined flag values, so every role element has a
			// name that a single enum member produces.
			if (!serverRole.IsDefined())
				throw new Exception($"Can't use multiple server roles at once (ServerRole={serverRole}).");

		}
	}
}

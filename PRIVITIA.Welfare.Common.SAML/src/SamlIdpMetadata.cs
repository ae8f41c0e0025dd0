/*
 * Loads an identity provider's metadata document and answers questions about it: its entity id,
 * its signing and encryption certificates, and its sign-on and logout endpoint addresses for the
 * POST and Redirect styles. The document comes from the caller as XML or base64, or else from the
 * configured metadata URI through a shared 24-hour cache, read either from an embedded assembly
 * resource or over HTTP(S). The IDPSSODescriptor element and the certificates are looked up lazily
 * and kept after the first success, while the endpoint properties query again on every call. An
 * entity id selects one EntityDescriptor inside an EntitiesDescriptor; without one, the document's
 * first IDPSSODescriptor is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace PRIVITIA.Welfare.Common.SAML
{
	public class SamlIdpMetadata : ISamlIdpMetadata
	{
		private readonly XmlDocument _doc;
		private readonly XmlNamespaceManager _nsMgr;

		private readonly SamlIdpMetadataConfig _samlMetadataConfig;
		private readonly string _entityId;

		private XmlNode _idpSsoDescriptor;
		private List<X509Certificate2> _signingCert;
		private X509Certificate2 _encryptionCert;

		/// <summary>
		/// Base64 input wins over a supplied XmlDocument, and the configured URI is read only when
		/// both are null. Every XPath query in this class relies on the md and ds prefixes
		/// registered here.
		/// </summary>
		public SamlIdpMetadata(SamlIdpMetadataConfig idpMetadataConfig, string entityId = "", XmlDocument entityDescription = null, string base64EntityDescription = null)
		{
			if (idpMetadataConfig == null) throw new ArgumentNullException(nameof(idpMetadataConfig));

			_entityId = entityId;

			_samlMetadataConfig = idpMetadataConfig;

			if (entityDescription == null && base64EntityDescription == null)
				entityDescription = ReadEntityDescriptorFromUri(_samlMetadataConfig.IdpMetadataUri);

			if (base64EntityDescription != null)
			{
				string xml = DecodeBase64String(base64EntityDescription);
				entityDescription = new XmlDocument();
				entityDescription.LoadXml(xml);
			}

			_doc = entityDescription;

			_nsMgr = new XmlNamespaceManager(_doc.NameTable);
			_nsMgr.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
			_nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
		}

		/// <summary>
		/// The shared cache is checked first, keyed by the URI string, and a fresh read is stored
		/// back so other instances reuse it. The scheme "res" means an embedded resource, while
		/// http and https mean a download.
		/// </summary>
		private XmlDocument ReadEntityDescriptorFromUri(string uri)
		{
			// microsoft dos not know about the res handler and cache its stream for some time on all downloads
			// We know better.
			XmlDocument doc = SamlIdpMetadataCache.FindCachedIdpEntityDescriptor(uri);

			if (doc != null)
				return doc;

			var cfgUri = new Uri(uri);
			if (cfgUri.Scheme == "res")
				doc = ReadIdPEntityDescriptorFromFile(uri);
			else if (cfgUri.Scheme == "http" || cfgUri.Scheme == "https")
				doc = ReadIdPEntityDescriptorFromHttp(uri);

			SamlIdpMetadataCache.AddIdpEntityDescriptorToCache(uri, doc);

			return doc;
		}

		private XmlDocument ReadIdPEntityDescriptorFromHttp(string uri)
		{
			var request = (HttpWebRequest)WebRequest.Create(uri);
			// The request sends the process's default credentials and uses its own cookie
			// container, so cookies set during this exchange are kept for this one request.
			request.UseDefaultCredentials = true;
			var cookies = new CookieContainer();
			request.CookieContainer = cookies;

			using (HttpWebResponse res = (HttpWebResponse)request.GetResponse())
			using (StreamReader xmlReader = new StreamReader(res.GetResponseStream()))
			{
				XmlDocument doc = new XmlDocument();
				string dataStr = xmlReader.ReadToEnd().Trim();

				//If data is from well-known URL it is xml.
				//If it is from the metadata service it may be base64 encoded
				if (StringUtil.StartsWith(dataStr.TrimStart(), '<'))
				{
					try
					{
						using (StringReader stringReader = new StringReader(dataStr))
						using (XmlTextReader xtr = new XmlTextReader(stringReader))
						{
							// With no resolver, the reader does not fetch external DTDs or
							// entities referenced by the downloaded document.
							xtr.XmlResolver = null;
							doc.Load(xtr);
						}
					}
					catch (Exception ex)
					{
						throw new SecurityException("Idp data tried as xml but failed", ex);
					}
				}
				else
				{
					try
					{
						string xml = DecodeBase64String(dataStr);
						doc.LoadXml(xml);
					}
					catch (Exception ex)
					{
						throw new SecurityException("Idp data tried as base64 but failed", ex);
					}
				}

				return doc;
			}
		}

		/// <summary>
		/// A base64 length must be a multiple of four, so padding is added: a 10-character string
		/// has a remainder of 2 and gets "==", while a remainder of 0 adds nothing. The decoded
		/// bytes are read as UTF-8.
		/// </summary>
		private string DecodeBase64String(string base64String)
		{
			//Fix possibly absence of Base64 padding
			var mod4 = base64String.Length % 4;
			if (mod4 > 0)
			{
				base64String += new string('=', 4 - mod4);
			}

			byte[] data = Convert.FromBase64String(base64String);
			return Encoding.UTF8.GetString(data);
		}

		private XmlDocument ReadIdPEntityDescriptorFromFile(string uri)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(ReadStringFromResource(uri));
			return doc;
		}

		private string ReadStringFromResource(string resource)
		{
			Uri uri = new Uri(resource);
			Assembly asm = Assembly.LoadFrom(uri.Host + ".dll");

			using (Stream stream = asm.GetManifestResourceStream(uri.AbsolutePath.Substring(1)))
			using (var reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Only the first IDPSSODescriptor found is used. A null result is not stored, so the
		/// lookup runs again on the next access.
		/// </summary>
		public XmlNode IdpSsoDescriptor
		{
			get
			{
				if (_idpSsoDescriptor != null) return _idpSsoDescriptor;

				XmlNodeList idpDescriptors;
				
				if (!string.IsNullOrEmpty(_entityId))
				{
					var entityNode = _doc.SelectSingleNode("//md:EntitiesDescriptor/md:EntityDescriptor[@entityID='" + _entityId + "']", _nsMgr);
					if (entityNode == null)
						throw new SecurityException("EntityDescriptor for " + _entityId + " is missing.");
					idpDescriptors = entityNode.SelectNodes("md:IDPSSODescriptor", _nsMgr);
				}
				else
					idpDescriptors = _doc.GetElementsByTagName("IDPSSODescriptor", "urn:oasis:names:tc:SAML:2.0:metadata");
				
				_idpSsoDescriptor = idpDescriptors[0];

				return _idpSsoDescriptor;
			}
		}

		public string EntityId
		{
			get
			{
				if (!string.IsNullOrEmpty(_entityId))
					return _entityId;

				// Without a configured entity id, this returns the entityID of the first
				// EntityDescriptor in document order, or null if it has none.
				return _doc.SelectSingleNode("//md:EntityDescriptor", _nsMgr).Attributes["entityID"]?.Value;
			}
		}

		public List<X509Certificate2> SigningCert
		{
			get
			{
				if (_signingCert != null) return _signingCert;

				_signingCert = CreateCertificates("signing");

				return _signingCert;
			}
		}

		public X509Certificate2 EncryptionCert
		{
			get
			{
				if (_encryptionCert != null) return _encryptionCert;

				// Only the first certificate is kept even when several qualify, whereas
				// SigningCert keeps the whole list.
				_encryptionCert = CreateCertificates("encryption")[0];

				return _encryptionCert;
			}
		}

		/// <summary>
		/// Selects the KeyDescriptors whose use attribute matches and falls back to all of them
		/// when none match. Descriptors without certificate text are skipped. If none yields a
		/// certificate, the exception carries each descriptor's XML under
		/// NoCertFoundInKeyDescriptor-0, -1 and so on, along with the entity id and metadata URI.
		/// </summary>
		private List<X509Certificate2> CreateCertificates(string use)
		{
			List<X509Certificate2> result = new List<X509Certificate2>();

			XmlNodeList nodes = IdpSsoDescriptor.SelectNodes("md:KeyDescriptor[@use='" + use + "']", _nsMgr);

			if (nodes == null || nodes.Count == 0)
			{
				// If there are no explicit nodes for given a given use, use all. This is allowed by the SAML standard.
				nodes = IdpSsoDescriptor.SelectNodes("md:KeyDescriptor", _nsMgr);
			}

			if (nodes == null || nodes.Count == 0)
			{
				var idpSecurityException = new SecurityException("KeyDescriptor for " + use + " is missing.")
				{
					Data =
					{
						["EntityId"] = string.IsNullOrEmpty(_entityId) ? "No entityId given" : _entityId,
						["IdpMetadataUri"] = string.IsNullOrEmpty(_samlMetadataConfig.IdpMetadataUri) ? "No IdpMetadataUri given" : _samlMetadataConfig.IdpMetadataUri
					}
				};

				throw idpSecurityException;
			}

			foreach (XmlNode node in nodes)
			{
				var cert = CreateCertificate(node);
				if (cert != null)
					result.Add(cert);
			}

			if (result.Count == 0)
			{
				var idpSecurityException = new SecurityException("Cert for " + use + " is missing.");
				idpSecurityException.Data["EntityId"] = string.IsNullOrEmpty(_entityId) ? "No entityId given" : _entityId;
				idpSecurityException.Data["IdpMetadataUri"] = string.IsNullOrEmpty(_samlMetadataConfig.IdpMetadataUri)
					? "No IdpMetadataUri given"
					: _samlMetadataConfig.IdpMetadataUri;
				var count = 0;
				foreach (XmlNode keyDescriptor in nodes)
				{
					idpSecurityException.Data[$"NoCertFoundInKeyDescriptor-{count++}"] = keyDescriptor.OuterXml;
				}

				throw idpSecurityException;
			}

			return result;
		}

		private X509Certificate2 CreateCertificate(XmlNode node)
		{
			// Takes the text of the first X509Certificate under KeyInfo/X509Data, and its base64
			// bytes become the certificate. Missing or blank text returns null, so the caller
			// skips that descriptor.
			var certificateText = node.SelectSingleNode("ds:KeyInfo/ds:X509Data/ds:X509Certificate", _nsMgr)?.FirstChild?.Value;
			if (string.IsNullOrWhiteSpace(certificateText))
			{
				return null;
			}

			byte[] data = Convert.FromBase64String(certificateText);
			return new X509Certificate2(data);
		}

		/// <summary>
		/// Each endpoint property scans the descriptor on every call and returns the Location of
		/// the first service with the wanted binding; if none is found, it throws.
		/// </summary>
		public string HttpPostServiceUri
		{
			get
			{
				string location = null;
				foreach (XmlNode node in IdpSsoDescriptor.SelectNodes("md:SingleSignOnService", _nsMgr))
				{
					if (node.Attributes["Binding"].Value == "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST")
					{
						location = node.Attributes["Location"].Value;
						break;
					}
				}
				if (string.IsNullOrEmpty(location))
					throw new Exception("HTTP-POST Service Uri is missing.");
				return location;
			}
		}

		public string HttpRedirectServiceUri
		{
			get
			{
				string location = null;
				foreach (XmlNode node in IdpSsoDescriptor.SelectNodes("md:SingleSignOnService", _nsMgr))
				{
					if (node.Attributes["Binding"].Value == "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect")
					{
						location = node.Attributes["Location"].Value;
						break;
					}
				}
				if (string.IsNullOrEmpty(location))
					throw new Exception("HTTP-Redirect Service Uri is missing.");
				return location;
			}
		}

		public string HttpPostRequestLogoutServiceUri
		{
			get
			{
				string location = null;

				foreach (XmlNode node in IdpSsoDescriptor.SelectNodes("md:SingleLogoutService", _nsMgr))
				{
					if (node.Attributes["Binding"].Value == "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST")
					{
						location = node.Attributes["Location"].Value;
						break;
					}
				}
				if (string.IsNullOrEmpty(location))
				{
					throw new Exception("HTTP-POST Service Uri is missing.");
				}
				return location;
			}
		}

		public string HttpRedirectRequestLogoutServiceUri
		{
			get
			{
				string location = null;

				foreach (XmlNode node in IdpSsoDescriptor.SelectNodes("md:SingleLogoutService", _nsMgr))
				{
					if (node.Attributes["Binding"].Value == "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect")
					{
						location = node.Attributes["Location"].Value;
						break;
					}
				}
				if (string.IsNullOrEmpty(location))
				{
					throw new Exception("HTTP-Redirect Service Uri is missing.");
				}
				return location;
			}
		}

		/// <summary>
		/// For responses, the first POST SingleLogoutService's ResponseLocation is preferred, and
		/// its Location is used when that attribute is absent or blank. Later POST entries are
		/// never considered.
		/// </summary>
		public string HttpPostResponseLogoutServiceUri
		{
			get
			{
				string location = null;
				foreach (XmlNode node in IdpSsoDescriptor.SelectNodes("md:SingleLogoutService", _nsMgr))
				{
					if (node.Attributes["Binding"].Value == "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST")
					{
						if (node.Attributes["ResponseLocation"] != null)
							location = node.Attributes["ResponseLocation"].Value;
						if (!string.IsNullOrWhiteSpace(location))
							break;
						location = node.Attributes["Location"].Value;
						break;
					}
				}
				if (string.IsNullOrEmpty(location))
				{
					throw new Exception("HTTP-POST Service Uri is missing.");
				}
				return location;
			}
		}

		public string HttpRedirectResponseLogoutServiceUri
		{
			get
			{
				string location = null;
				foreach (XmlNode node in IdpSsoDescriptor.SelectNodes("md:SingleLogoutService", _nsMgr))
				{
					if (node.Attributes["Binding"].Value == "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect")
					{
						if (node.Attributes["ResponseLocation"] != null)
							location = node.Attributes["ResponseLocation"].Value;
						if (!string.IsNullOrWhiteSpace(location))
							break;
						location = node.Attributes["Location"].Value;
						break;
					}
				}
				if (string.IsNullOrEmpty(location))
				{
					throw new Exception("HTTP-Redirect Service Uri is missing.");
				}
				return location;
			}
		}

		/// <summary>
		/// The encoding is resolved on each access from the configured charset name, which defaults
		/// to utf-8; an unknown name makes Encoding.GetEncoding throw.
		/// </summary>
		public Encoding IdPCharset
		{
			get { return Encoding.GetEncoding(_samlMetadataConfig.IdpCharset); }
		}

		/// <summary>
		/// Returns the same document object the instance reads from, which may also be the cached
		/// one, so changes made through it are seen there too.
		/// </summary>
		public XmlDocument MetaData
		{
			get { return _doc; }
		}
	}
}

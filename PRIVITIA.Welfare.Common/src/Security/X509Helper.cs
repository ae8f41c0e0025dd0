/*
 * Checks one wrapped certificate for its validity period, its issuer and its chain. Static loaders
 * install a PFX file into the current user's personal store, find a certificate by thumbprint in
 * the local machine's personal store, or read certificates from a PKCS#7 resource or a PKCS#12
 * stream. Only AssertValid uses the certificate given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Security;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace PRIVITIA.Welfare.Common.Security
{
	public class X509Helper
	{
		public X509Helper(X509Certificate2 cert)
		{
			m_cert = cert;
		}

		public void AssertValid()
		{
			AssertValid((string)null);
		}

		/// <summary>
		/// As AssertValid(issuer), where the issuer may be any of the valid issuers; null skips the issuer check
		/// </summary>
		public void AssertValid(IEnumerable<string> validIssuers)
		{
			if (validIssuers != null && !validIssuers.Any(issuer => m_cert.Issuer.Equals(issuer, StringComparison.OrdinalIgnoreCase)))
				throw new SecurityException(m_cert.Issuer + " is not trusted, expected issuers are " + string.Join("; ", validIssuers) + "!");
			AssertValid((string)null);
		}

		/// <summary>
		/// The value of a property of a subject name, e.g. "O" of "CN=A, O=B" is "B" (property
		/// names ignore case); empty string when the subject has no such property.
		/// </summary>
		public static string GetSubjectProperty(string property, string subject)
		{
			foreach (string part in subject.Split(',', '+'))
			{
				string[] keyValue = part.Split(new[] { '=' }, 2);
				if (keyValue.Length == 2 && keyValue[0].Trim().Equals(property, StringComparison.OrdinalIgnoreCase))
					return keyValue[1].Trim();
			}
			return string.Empty;
		}

		public void AssertValid(string issuer)
		{
			// Both bounds are exclusive, so a certificate is rejected at exactly its NotAfter or
			// NotBefore instant.
			if(DateTime.Now >= m_cert.NotAfter)
				throw new SecurityException(m_cert.Subject + " has expired!");
			if(DateTime.Now <= m_cert.NotBefore)
				throw new SecurityException(m_cert.Subject + " date hasn't started!");

			// The whole issuer distinguished name is compared, ignoring case; a null issuer skips
			// this check.
			if (issuer != null && !m_cert.Issuer.Equals(issuer, StringComparison.OrdinalIgnoreCase))
				throw new SecurityException(m_cert.Issuer + " is not trusted, expected issuer is " + issuer + "!");

			using (X509Chain chain = new X509Chain())
			{
				// The chain is built with revocation checked online, so a revoked certificate, or
				// one whose revocation cannot be read, fails; wrong key usage is ignored. On
				// failure, the status flags are joined into the exception message.
				chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
				chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreWrongUsage;
				if(!chain.Build(m_cert))
				{
					StringBuilder builder = new StringBuilder();
					for(int index = 0; index < chain.ChainStatus.Length; index++)
						builder.Append(chain.ChainStatus[index].Status);
					throw new Exception(m_cert.Subject + "  is not valid, " + builder.ToString());
				}
			}
		}

		public static void InstallCertificate(string path, string password)
		{
			X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			store.Open(OpenFlags.ReadWrite);
			try
			{
				// PersistKeySet keeps the private key after the certificate object is released,
				// and Exportable allows the key to be exported later.
				X509Certificate2 certificate = new X509Certificate2(path, password, X509KeyStorageFlags.Exportable|X509KeyStorageFlags.PersistKeySet);
				store.Add(certificate);
			}
			finally
			{
				store.Close();
			}
		}

		public static X509Certificate2 GetCertificateByThumbprint(string CertificateThumbprint)
		{
			if (CertificateThumbprint == null)
				throw new ArgumentNullException("CertificateThumbprint");
			X509Certificate2 cert = null;
			X509Store store = new X509Store("My", StoreLocation.LocalMachine);
 			try
			{
				store.Open(OpenFlags.OpenExistingOnly);
				X509Certificate2Collection certificates = store.Certificates;
				// Passing false also returns certificates that are invalid or expired. When
				// several certificates match, the first one is used.
				X509Certificate2Collection found = certificates.Find(X509FindType.FindByThumbprint, CertificateThumbprint,false);
				cert = found.Count > 0 ? found[0] : null;
				if (cert == null)
					throw new CryptographicException("The certificate could not be found.");
			}
			finally
			{
				store.Close();
			}
			return cert;
		}

		public static X509Certificate2Collection GetFromPKCS7Resource(Assembly assembly, string name)
		{
			using (Stream resourceStream = assembly.GetManifestResourceStream(name))
			{
				// The buffer is sized from the stream's Length.
				byte[] bytesCertificate = new byte[resourceStream.Length];
				resourceStream.Read(bytesCertificate, 0, bytesCertificate.Length);
				SignedCms signedCms = new SignedCms();
				// Decode parses the PKCS#7 data, and the certificates it carries are returned without
				// checking any signature.
				signedCms.Decode(bytesCertificate);
				return signedCms.Certificates;
			}
		}

		public static X509Certificate2 GetFromP12Stream(Stream stream, SecureString password)
		{
			byte[] bytesCertificate = new byte[stream.Length];
			stream.Read(bytesCertificate, 0, bytesCertificate.Length);
			// A null password loads the data as an unprotected certificate.
			if (password != null)
				return new X509Certificate2(bytesCertificate, password);
			return new X509Certificate2(bytesCertificate);
		}

		private X509Certificate2 m_cert;
	}
}

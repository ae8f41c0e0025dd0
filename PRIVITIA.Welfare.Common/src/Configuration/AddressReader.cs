using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Configuration
{
	public class AddressReader
	{
		private ConfigurationReader m_reader;

		public AddressReader(ConfigurationReader reader)
		{
			m_reader = reader;
		}

		public static implicit operator AddressReader(ConfigurationReader reader)
		{
			return new AddressReader(reader);
		}

		/// <summary>
		/// Attempts to read the configured URI address for the specified string key. If an
		/// exact key is not found, attempts to parse it as a well formed address.
		/// </summary>
		/// <param name="keyOrAddress">Configuration key or address</param>
		public Uri Read(string keyOrAddress)
		{
			Uri uri = null;
			if (!TryReadUri(keyOrAddress, out uri))
				throw new ArgumentException("URI is not well formed: " + keyOrAddress);

			return uri;
		}

		public bool TryReadUri(string keyOrAddress, out Uri uri)
		{
			uri = null;

			// If it does not appear to be a URI, try to read it as an address key
            if (!keyOrAddress.Contains("://"))
			{
				// if value is found, returned value will be a well formed URI
                keyOrAddress = m_reader.ReadString(keyOrAddress);
			}

			// Check for well formness, then try to read URI
            if (string.IsNullOrEmpty(keyOrAddress) || !Uri.IsWellFormedUriString(keyOrAddress, UriKind.RelativeOrAbsolute))
				return false;

			return TryRead(new Uri(keyOrAddress, UriKind.RelativeOrAbsolute), out uri, 0);
		}

		/// <summary>
		/// If URI is not well formed, throws an ArgumentException.
		/// </summary>
		public Uri Read(Uri uri)
		{
			Uri resultUri;
			if (!TryRead(uri, out resultUri, 0))
                throw new ArgumentException("URI is not well formed: " + uri.ToString());

			return resultUri;
		}

		/// <summary>
		/// If URI is not well formed, returns false.
		/// </summary>
		private bool TryRead(Uri uri, out Uri resultUri, int depth)
		{
			string host;
			string localPath = String.Empty;
			if (!uri.IsAbsoluteUri || uri.Scheme != "mak")
			{
				resultUri = uri;
				return true;
			}

			host = uri.Host;

			// An address chain that leads back to a host already visited cannot be resolved
			if (depth == 0 && HasCycle(host))
			{
				resultUri = null;
				return false;
			}

			if (uri.LocalPath != "/")
				localPath = uri.LocalPath;

			string address = m_reader.ReadString("Public.Address." + host) + localPath;
			if (string.IsNullOrEmpty(address) || !Uri.IsWellFormedUriString(address, UriKind.RelativeOrAbsolute))
			{
				resultUri = null;
				return false;
			}

			return TryRead(new Uri(address, UriKind.RelativeOrAbsolute), out resultUri, ++depth);
		}

		private bool HasCycle(string host)
		{
			HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			string current = host;
			while (current != null)
			{
				if (!seen.Add(current))
					return true;

				string address = m_reader.ReadString("Public.Address." + current);
				Uri next;
				if (string.IsNullOrEmpty(address) || !Uri.TryCreate(address, UriKind.Absolute, out next) || next.Scheme != "mak")
					return false;

				current = next.Host;
			}
			return false;
		}
	}
}

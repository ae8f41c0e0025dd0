/*
 * Turns a base64 SAML document that may or may not be deflate-compressed into an XDocument, trying
 * the likelier form first and falling back to the other. It also writes raw base64 responses to a
 * configured log folder. Decompression and parsing arrive as delegates, so callers pick the
 * parser, and the three-argument overload supplies the built-in decompressor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Text;
using System.Xml.Linq;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.SAML
{
	public class SamlDocHelper
	{
		/// <summary>
		/// These delegates let callers swap the decompression and parsing steps used by
		/// SamlDocLoader.
		/// </summary>
		public delegate string DecodeDecompressAndReencodeSasmlDoc(string b64SamlDoc);
		public delegate XDocument LoadSamlDoc(string samlDoc, Encoding enc);

		/// <summary>
		/// The output stays base64, so it has the same shape as uncompressed input and the loader
		/// delegate handles both alike. DeflateStream expects raw DEFLATE data without a zlib
		/// header. Null or empty input comes back unchanged.
		/// </summary>
		public static string DecodeDecompressAndReencodeRequest(string b64LogoutRequest)
		{
			if (string.IsNullOrEmpty(b64LogoutRequest))
				return b64LogoutRequest;

			byte[] data = Convert.FromBase64String(b64LogoutRequest);
			using (var stream = new MemoryStream())
			using (var mem = new MemoryStream(data))
			using (var deflate = new DeflateStream(mem, CompressionMode.Decompress))
			{
				deflate.CopyTo(stream);
				return Convert.ToBase64String(stream.ToArray());
			}
		}

		/// <summary>
		/// Try to load doc either in compressed or uncompressed format
		/// First try load doc in the expected order (saml doc in URI's are encoded a specific way)
		/// But if that does not work - try the oter way around (for completions sake)
		/// </summary>
		/// <param name="samlDocBase64"></param>
		/// <param name="encoding"></param>
		/// <param name="loadSamlDoc"></param>
		/// <param name="decompress"></param>
		/// <returns></returns>
		public static XDocument SamlDocLoader(
			string samlDocBase64,
			Encoding encoding,
			LoadSamlDoc loadSamlDoc,
			DecodeDecompressAndReencodeSasmlDoc decompress)
		{
			// Determine preferred order
			List<string> order;

			// Uncompressed XML is detected via beginning of <?xml version="1.0" encoding="utf-8" which leads to base64 with prefix PD94
			// Special case for documents starting directly with <sa which leads to base64 with prefix PHNh
			if (samlDocBase64.StartsWith("PD94") || samlDocBase64.StartsWith("PHNh"))
			{
				order = new List<string> { "Uncompressed", "Compressed" };
			}
			else
			{
				order = new List<string> { "Compressed", "Uncompressed" };
			}

			// Only the first failure is kept, so the error thrown reflects the preferred attempt
			// rather than the fallback.
			Exception firstException = null;

			XDocument doc = null;

			foreach (string form in order)
			{
				string xmlStr;
				try
				{
					xmlStr = form == "Compressed" ? decompress(samlDocBase64) : samlDocBase64;
				}
				catch (Exception e)
				{
					firstException = firstException ?? e;
					// A decompression failure skips parsing and moves on to the other form.
					continue;
				}

				try
				{
					doc = loadSamlDoc(xmlStr, encoding);
					break;
				}
				catch (Exception e)
				{
					firstException = firstException ?? e;
				}
			}

			// If no exception was stored, this is reached only when loadSamlDoc returned null
			// without throwing on both tries.
			if (doc == null)
			{
				throw firstException ?? new SecurityException("Doc not loaded in SamlDocLoader " + samlDocBase64);
			}

			return doc;
		}

		//Default
		public static XDocument SamlDocLoader(string samlDocBase64,
			Encoding encoding,
			LoadSamlDoc loadSamlDoc)
		{
			return SamlDocLoader(samlDocBase64, encoding, loadSamlDoc,
				DecodeDecompressAndReencodeRequest);
		}

		//Log decoded saml response
		//If no issue with log directory - return the logfilepath
		//In case of an exception - set errorMsg out param and return null
		public static string LogSamlResponseToDisk(string samlResponseb64, string metadomain, SamlContext context, out string errorMsg)
		{
			errorMsg = null;
			// When no folder is configured or the folder does not exist, the method returns null
			// and errorMsg stays null, so callers can tell disabled logging apart from a write
			// failure.
			if (!ConfigurationManager.GetReader(metadomain).TryGetString("Common.Web.IDP.Federation.LogDirectory", out string logDir) || !Directory.Exists(logDir))
			{
				return null;
			}

			// The name combines a second-resolution timestamp from the context's clock with a new
			// Guid, so responses logged in the same second get distinct names.
			var filename = String.Format("SAMLResponseb64_{0:yyyyMMddHHmmss}_{1}.txt",
				context.DateTime.Now, Guid.NewGuid());
			var path = Path.Combine(logDir, filename);

			// A failed write is caught: the path becomes null and the message goes to errorMsg
			// instead of being thrown.
			try
			{
				File.WriteAllText(path, samlResponseb64);
			}
			catch (Exception ex)
			{
				path = null;
				errorMsg = ex.Message;
			}

			return path;
		}
	}
}

/*
 * Fetches package XML and package files from a public package database whose REST paths carry
 * package and build as segments. GetPackageStream reads a JSON description of the build and
 * returns its RawXml text as a UTF-8 memory stream. Callers therefore get an XML stream just as
 * the handler-based repository gives them. GetFileStream returns the download stream directly.
 * Installation configs cannot be fetched from this source.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Net;
using WE.Deploy.Contracts;

namespace WE.Deploy.DAL
{
	public class PublicPackageDbRepository : IPackageRepository
	{
		private readonly ISysLogBase _log;
		private readonly Uri _packageFileUri;
		private readonly IWebClientFactory _webClientFactory;

		public PublicPackageDbRepository(ISysLogBase log, Uri packageServiceUri, IWebClientFactory webClientFactory = null)
		{
			if ( packageServiceUri == null )
			{
				throw new ArgumentNullException(nameof(packageServiceUri));
			}

			this._log = log;
			// The service URI is used as given, and the builders append path segments directly to
			// it.
			this._packageFileUri = packageServiceUri;
			this._webClientFactory = webClientFactory ?? new WebClientFactory();
		}

		public Stream GetPackageStream(string package, string build)
		{
			var xmlUri = this.CreateXmlUri(package, build);

			this._log.AddInformation("package", package);
			this._log.AddInformation("build", build);
			this._log.AddInformation("url", xmlUri.ToString());

			this._log.ReportDebug(string.Format("Downloading XML for {0} ({1})...", package, build));
			var client = this._webClientFactory.CreateWebClient();

			// The web response is disposed once the JSON is parsed, so the returned memory stream
			// does not depend on the connection.
			using ( var ms = client.OpenRead(xmlUri) )
			{
				var dcjs = new DataContractJsonSerializer(typeof(PackageBuildInfo));
				var packageInfo = (PackageBuildInfo) dcjs.ReadObject(ms);

				return new MemoryStream(Encoding.UTF8.GetBytes(packageInfo.RawXml));
			}
		}

		public Stream GetFileStream(string package, string build, string sourcePath, string file)
		{
			var fileUri = this.CreateFileUri(package, build, file);

			this._log.AddInformation("package", package);
			this._log.AddInformation("build", build);
			this._log.AddInformation("file", file);
			this._log.AddInformation("url", fileUri.ToString());

			this._log.ReportDebug(string.Format("Downloading {0} for {1} ({2})...", file, package, build));
			var client = this._webClientFactory.CreateWebClient();
			return client.OpenRead(fileUri);
		}

		public Stream GetInstallationConfig(string package, string build, string sourcePath, string file)
		{
			// Requests for installation configs always throw for this repository.
			throw new NotSupportedException("GetInstallationConfig is not current supported in public package database");
		}

		private Uri CreateXmlUri(string package, string build)
		{
			// For package Core and build 1.2.3 this gives …/GetPackageBuildInfo/Core/1.2.3.
			// UrlEncode escapes slashes, so a value cannot add extra path segments.
			return new Uri($"{this._packageFileUri}/GetPackageBuildInfo/{HttpUtility.UrlEncode(package)}/{HttpUtility.UrlEncode(build)}");
		}

		private Uri CreateFileUri(string package, string build, string file)
		{
			// The file name goes in the File query parameter rather than the path, so bin\a.dll is
			// sent as File=bin%5ca.dll.
			return new Uri($"{this._packageFileUri}/GetPackageBuildStream/{HttpUtility.UrlEncode(package)}/{HttpUtility.UrlEncode(build)}?File={HttpUtility.UrlEncode(file)}");
		}
	}
}

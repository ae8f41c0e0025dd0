/*
 * Downloads package XML, package files and installation configs over HTTP from a package database
 * handler. The constructor turns the service address into a handler address once. Each Get method
 * builds a query-string URI from that address, records package, build, file and URL on the log,
 * and returns the read stream of a new web client from the factory. The URI builders nest, so all
 * three requests share the same package and build parameters. Disposing each returned stream is
 * left to the caller.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Net;
using WE.Deploy.Contracts;

namespace WE.Deploy.DAL
{
	public class PkgDbPackageRepository : IPackageRepository
	{
		private readonly ISysLogBase _log;
		private readonly Uri _packageFileUri;
		private readonly IWebClientFactory _webClientFactory;

		public PkgDbPackageRepository(ISysLogBase log, Uri packageServiceUri, IWebClientFactory webClientFactory = null)
		{
			if ( packageServiceUri == null )
			{
				throw new ArgumentNullException(nameof(packageServiceUri));
			}

			this._log = log;
			// Everything from /PackageDatabase.svc onward is replaced by /PackageDatabase.ashx, so
			// …/app/PackageDatabase.svc/soap becomes …/app/PackageDatabase.ashx; an address
			// without that segment is kept as it is.
			this._packageFileUri = new Uri(Regex.Replace(packageServiceUri.ToString(), "/PackageDatabase\\.svc.*", "/PackageDatabase.ashx"));
			// Without an injected factory, the default WebClientFactory is used.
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
			return client.OpenRead(xmlUri);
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
			var installationConfigUri = this.CreateConfigUri(package, build, file);

			this._log.AddInformation("package", package);
			this._log.AddInformation("build", build);
			this._log.AddInformation("file", file);
			this._log.AddInformation("url", installationConfigUri.ToString());

			this._log.ReportDebug(string.Format("Downloading config from {0} for {1} ({2})...", file, package, build));
			var client = this._webClientFactory.CreateWebClient();
			return client.OpenRead(installationConfigUri);
		}

		private Uri CreateXmlUri(string package, string build)
		{
			// Package and build are URL-encoded, so a package named "My Pkg" with build 1.2 gives
			// …PackageDatabase.ashx?package=My+Pkg&build=1.2.
			return new Uri($"{this._packageFileUri}?package={HttpUtility.UrlEncode(package)}&build={HttpUtility.UrlEncode(build)}");
		}

		private Uri CreateFileUri(string package, string build, string file)
		{
			// Extends the XML URI, giving ?package=…&build=…&file=… with the file name encoded.
			return new Uri($"{this.CreateXmlUri(package, build)}&file={HttpUtility.UrlEncode(file)}");
		}

		private Uri CreateConfigUri(string package, string build, string file)
		{
			// A config request differs from a file request only by this extra installationConfig=1
			// flag.
			return new Uri($"{this.CreateFileUri(package, build, file)}&installationConfig=1");
		}
	}
}

/*
 * INetshAction through netsh.exe: "netsh http show|add|delete urlacl" for the HTTP paths (URL
 * reservations) and "netsh http show|add|delete sslcert" for the SSL certificate bindings. The
 * show commands' output is read line by line ("Reserved URL : ...", "User: ...", "IP:port : ...",
 * "Certificate Hash : ...", "Application ID : ..."). SSL bindings this class adds carry its
 * ApplicationId unless another is given.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using PRIVITIA.Welfare.Common.Diagnostics;

    public class NetshAction : INetshAction
    {
        private const string AnyIpAddress = "0.0.0.0";
        private readonly ISysLogBase _log;
        private readonly IProcessFactory _processFactory;

        /// <summary>
        /// With a null log, failures are not reported anywhere; a null processFactory falls back to
        /// ProcessFactoryImpl.
        /// </summary>
        public NetshAction(ISysLogBase log, IProcessFactory processFactory = null)
        {
            _log = log;
            _processFactory = processFactory ?? new ProcessFactoryImpl();
        }

        /// <summary>
        /// The application id of the SSL certificate bindings made by this class
        /// </summary>
        public string ApplicationId
        {
            // The same string on every call, so GetSslCertificatesCreatedByMe finds the bindings
            // added with the default id.
            get { return "{6f4b6c7e-2d1a-4c55-9a3e-57a1c0de4e11}"; }
        }

        public List<NetshPath> GetPaths()
        {
            var paths = new List<NetshPath>();
            // Each "Reserved URL" line starts a new entry, and only the first "User" line after it
            // is kept because of the User == null check; lines before the first reservation are
            // ignored.
            foreach (string line in Run("http show urlacl").Item2)
            {
                string value;
                if (TryGetValue(line, "Reserved URL", out value))
                {
                    paths.Add(new NetshPath { Path = value });
                }
                else if (paths.Count > 0 && paths.Last().User == null && TryGetValue(line, "User", out value))
                {
                    paths.Last().User = value;
                }
            }
            return paths;
        }

        public List<NetshPath> GetPaths(int port)
        {
            return GetPaths().Where(p => GetUriFromPath(p.Path).Port == port).ToList();
        }

        public List<NetshPath> GetPaths(string url)
        {
            string path = GetPathFromUrl(url);
            return GetPaths().Where(p => string.Equals(p.Path, path, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        public bool AddPath(string path, string user = null)
        {
            // The user defaults to Everyone. The result is only whether netsh exited with 0.
            return Run(string.Format("http add urlacl url={0} user=\"{1}\"", path, user ?? "Everyone")).Item1;
        }

        public bool DeletePath(string path)
        {
            return Run(string.Format("http delete urlacl url={0}", path)).Item1;
        }

        /// <summary>
        /// The path with another scheme, e.g. https://+:80/App/ for http://+:80/App/ and "https"
        /// </summary>
        public string GetPathWithScheme(string path, string scheme)
        {
            int ix = path.IndexOf("://", StringComparison.Ordinal);
            return scheme + (ix < 0 ? "://" + path : path.Substring(ix));
        }

        /// <summary>
        /// The path reserving a URL for any host name, e.g. http://+:8080/App/ for http://server:8080/App
        /// </summary>
        public string GetPathFromUrl(string url)
        {
            Uri uri = new Uri(url);
            string path = uri.AbsolutePath.EndsWith("/") ? uri.AbsolutePath : uri.AbsolutePath + "/";
            return string.Format("{0}://+:{1}{2}", uri.Scheme, uri.Port, path);
        }

        /// <summary>
        /// The URL of a path, with localhost for the wildcard host, e.g. http://localhost:8080/App/
        /// </summary>
        public Uri GetUriFromPath(string netshPath)
        {
            int start = netshPath.IndexOf("://", StringComparison.Ordinal) + 3;
            int end = netshPath.IndexOfAny(new[] { ':', '/' }, start);
            // When no ':' or '/' follows, the host runs to the end of the string.
            string host = end < 0 ? netshPath.Substring(start) : netshPath.Substring(start, end - start);
            if (host == "+" || host == "*")
            {
                netshPath = netshPath.Substring(0, start) + "localhost" + (end < 0 ? string.Empty : netshPath.Substring(end));
            }
            return new Uri(netshPath);
        }

        public List<NetshSslCertificate> GetSslCertificates()
        {
            var certificates = new List<NetshSslCertificate>();
            foreach (string line in Run("http show sslcert").Item2)
            {
                string value;
                // Each IP:port or Hostname:port line starts a new binding; the hash and
                // application id lines that follow fill in the latest one, and a repeated line
                // overwrites it.
                if (TryGetValue(line, "IP:port", out value) || TryGetValue(line, "Hostname:port", out value))
                {
                    certificates.Add(new NetshSslCertificate { IpPort = value });
                }
                else if (certificates.Count > 0 && TryGetValue(line, "Certificate Hash", out value))
                {
                    certificates.Last().CertificateThumbprint = value;
                }
                else if (certificates.Count > 0 && TryGetValue(line, "Application ID", out value))
                {
                    certificates.Last().ApplicationId = value;
                }
            }
            return certificates;
        }

        public List<NetshSslCertificate> GetSslCertificates(int port)
        {
            return GetSslCertificates().Where(c => c.IpPort.EndsWith(":" + port, StringComparison.Ordinal)).ToList();
        }

        public List<NetshSslCertificate> GetSslCertificates(string applicationId)
        {
            // The comparison ignores case, but braces are compared as written.
            return GetSslCertificates().Where(c => string.Equals(c.ApplicationId, applicationId, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        public List<NetshSslCertificate> GetSslCertificatesCreatedByMe()
        {
            return GetSslCertificates(ApplicationId);
        }

        public bool AddSslCertificate(string certificateThumbprint, int port, string applicationId = null)
        {
            return AddSslCertificate(certificateThumbprint, AnyIpAddress + ":" + port, applicationId);
        }

        public bool AddSslCertificate(string certificateThumbprint, string ipPort, string applicationId = null)
        {
            return Run(string.Format("http add sslcert ipport={0} certhash={1} appid={2}", ipPort, certificateThumbprint, applicationId ?? ApplicationId)).Item1;
        }

        public bool DeleteSslCertificate(int port)
        {
            return Run(string.Format("http delete sslcert ipport={0}:{1}", AnyIpAddress, port)).Item1;
        }

        /// <summary>
        /// Binds the certificate to the port in place of the binding it has; an empty thumbprint
        /// only removes the binding
        /// </summary>
        public bool SetSslCertificateForPort(string certificateThumbprint, int port)
        {
            bool result = true;
            if (GetSslCertificates(port).Any(c => c.IpPort == AnyIpAddress + ":" + port))
            {
                result = DeleteSslCertificate(port);
            }
            // The new binding is added only when the delete succeeded, since netsh would reject a
            // second binding on the same ipport.
            if (result && !string.IsNullOrEmpty(certificateThumbprint))
            {
                result = AddSslCertificate(certificateThumbprint, port);
            }
            return result;
        }

        private static bool TryGetValue(string line, string name, out string value)
        {
            value = null;
            // "User" does not match "Username : x", because the text between the name and the
            // colon must be blank.
            string trimmed = line.Trim();
            if (!trimmed.StartsWith(name, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            int ix = trimmed.IndexOf(':', name.Length);
            if (ix < 0 || trimmed.Substring(name.Length, ix - name.Length).Trim().Length > 0)
            {
                return false;
            }
            value = trimmed.Substring(ix + 1).Trim();
            return true;
        }

        /// <summary>
        /// Runs netsh with the arguments; gives whether it succeeded and its output lines
        /// </summary>
        private Tuple<bool, string[]> Run(string arguments)
        {
            var startInfo = new ProcessStartInfo("netsh", arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            using (IProcess process = _processFactory.Start(startInfo))
            {
                // All output is read before WaitForExit; the reverse order can deadlock when the
                // output fills the pipe buffer.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    // A failure is only logged as a warning along with netsh's output; nothing is
                    // thrown, and callers see only false.
                    _log?.ReportWarning("netsh " + arguments + " failed (" + process.ExitCode + ")", output);
                }
                // Lines are split on CRLF or LF with empty lines kept; TryGetValue rejects the
                // empty ones.
                return Tuple.Create(process.ExitCode == 0, output.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None));
            }
        }
    }
}

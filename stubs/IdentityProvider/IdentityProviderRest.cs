// Stand-in for the identity provider's REST routes (REST/V1/IdentityProvider.aspx/...), as 009's
// RestArtifactService, RestIdentityAuthority, RestTokenService, RestIdentityProviderClient and
// RestPingService call them when the system has the feature System_UseRestIpService: POSTs with
// "Name=value" lines in and out, a refusal as 400 with the lines Status=<error id> and Message=<text>.
// Answered from the in-memory IdentityStore; the clients send no credentials here (FromApplication
// only names the calling application).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace IdentityProvider
{
    public class IdentityProviderRest : IDisposable
    {
        public const string Path = "REST/V1/IdentityProvider.aspx/";

        private readonly HttpListener _listener = new HttpListener();
        private readonly IdentityStore _store;

        public IdentityProviderRest(string url, IdentityStore store)
        {
            _store = store;
            _listener.Prefixes.Add(url + Path);
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException)
            {
                return;
            }
            using (var response = context.Response)
            {
                var request = context.Request;
                var path = request.Url.AbsolutePath;
                var parts = path.Substring(path.IndexOf(Path, StringComparison.Ordinal) + Path.Length)
                    .Split('/').Select(Uri.UnescapeDataString).ToArray();
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var lines = new List<string>();
                try
                {
                    response.StatusCode = request.HttpMethod == "POST" ? Answer(parts, request, body, lines) : (int)HttpStatusCode.MethodNotAllowed;
                }
                catch (IdentityProviderException e)
                {
                    response.StatusCode = (int)HttpStatusCode.BadRequest;
                    lines.Clear();
                    lines.Add("Status=" + e.ErrorId);
                    lines.Add("Message=" + e.Message.Replace('=', ':'));
                }
                var bytes = new UTF8Encoding(false).GetBytes(string.Join("\r\n", lines) + (lines.Count > 0 ? "\r\n" : ""));
                response.ContentType = "text/plain; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>The values of the body lines "&lt;prefix&gt;Name=value".</summary>
        private static Dictionary<string, string> Values(string body, string prefix)
        {
            var values = new Dictionary<string, string>();
            foreach (var line in body.Split('\n').Select(l => l.TrimEnd('\r')))
            {
                var equals = line.IndexOf('=');
                if (line.StartsWith(prefix, StringComparison.Ordinal) && equals > prefix.Length)
                    values[line.Substring(prefix.Length, equals - prefix.Length)] = line.Substring(equals + 1);
            }
            return values;
        }

        private static int Number(string[] parts, int index)
        {
            int number;
            if (parts.Length <= index || !int.TryParse(parts[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                throw new IdentityProviderException((int)PRIVITIA.Welfare.Common.ServiceModel.ErrorId.InvalidArgument, "A number is missing in the path.");
            return number;
        }

        private static string Part(string[] parts, int index) => parts.Length > index ? parts[index] : null;

        private static void AddToken(List<string> lines, PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts.Token token, bool withKeyAndRoles)
        {
            if (withKeyAndRoles)
                lines.Add("IdentityKey=" + token.IdentityKey);
            lines.AddRange(token.Properties.Select(p => "Property_" + p.Key + "=" + p.Value));
            if (withKeyAndRoles)
                lines.AddRange(token.Roles.Select((r, i) => "Role_" + (i + 1) + "=" + r));
        }

        /// <summary>Fills the answer lines for the route and returns the HTTP status.</summary>
        private int Answer(string[] parts, HttpListenerRequest request, string body, List<string> lines)
        {
            var query = request.QueryString;
            lines.Add("Status=200");
            // a route's name in any case, as the service's page takes it (001's AuthDataFactory asks for "createartifact")
            var route = parts[0].ToLowerInvariant();
            switch (route)
            {
                case "ping":
                    return 200;
                case "createartifact":
                    var artifacts = _store.CreateArtifacts(Part(parts, 1), Number(parts, 2), parts.Length > 3 ? Number(parts, 3) : 0);
                    lines.AddRange(artifacts.Select((a, i) => "Artifact_" + (i + 1) + "=" + a));
                    return 200;
                case "resolveartifact":
                    AddToken(lines, _store.ResolveArtifact(Part(parts, 1)), true);
                    return 200;
                case "authenticate":
                    var credentials = Values(body, "Credential_");
                    string method;
                    Values(body, "Property_").TryGetValue("Method", out method);
                    var authentication = _store.Authenticate(method, credentials);
                    lines[0] = "AuthStatus=" + authentication.Status;
                    lines.AddRange(authentication.UserProperties.Select(p => "Property_" + p.Key + "=" + p.Value));
                    return 200;
                case "createaccesstoken":
                case "createrefreshtoken":
                    var lifetime = TimeSpan.FromSeconds(double.Parse(Part(parts, 2) ?? "0", CultureInfo.InvariantCulture));
                    lines.Add("IdentityKey=" + _store.CreateToken(query["domain"], Part(parts, 1), lifetime, Values(body, "Property_"), Part(parts, 3), route == "createrefreshtoken"));
                    return 200;
                case "verifyaccesstoken":
                case "verifyrefreshtoken":
                    AddToken(lines, _store.VerifyToken(body, query["Domain"], query["Token.Scope"], query["Token.ClientId"], route == "verifyrefreshtoken"), false);
                    return 200;
                case "createidentity":
                case "createprincipal":
                    lines.Add("IdentityKey=" + _store.CreateIdentity(query["domain"], Values(body, "Property_"), route == "createprincipal"));
                    return 200;
                case "removeidentity":
                    _store.RemoveIdentity(Part(parts, 1));
                    return 200;
                case "existsidentity":
                    if (_store.ExistsIdentity(Part(parts, 1)))
                        return 200;
                    lines.Clear();
                    return (int)HttpStatusCode.NotFound;
                default:
                    lines.Clear();
                    return (int)HttpStatusCode.NotFound;
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}

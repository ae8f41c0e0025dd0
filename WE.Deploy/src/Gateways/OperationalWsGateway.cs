using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Data.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Common.Web.Services.V1;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using Microsoft.Web.Administration;
using System;
using System.ServiceModel;
using System.Text;
using BasicHttpsBinding = PRIVITIA.Welfare.Common.ServiceModel.BasicHttpsBinding;
using DiagnosticsResult = PRIVITIA.Welfare.Common.Web.Services.V1.DiagnosticsResult;

namespace WE.Deploy.Gateways
{
    public class OperationalWsGateway : IOperationalWsGateway
    {
        private readonly ISysLogBase _log;
        private readonly IEnvironmentConfigRepository _environmentConfigRepository;

        public OperationalWsGateway(
            IEnvironmentConfigRepository environmentConfigRepository,
            ISysLogBase log)
        {
            _log = log;
            _environmentConfigRepository = environmentConfigRepository;
        }
        /// <summary>
        /// Two query strings are built side by side: the real one, which is sent, and a logged copy
        /// whose passwords are replaced by asterisks. The domain goes into both the URI and the
        /// query text.
        /// </summary>
        public OperationalWsResult Install(OperationalWsConfig operationalWsConfig, string domainId = null, DatabaseSourceAndAdminCredentials databaseSourceAndAdminCredentials = null,bool force = false)
        {
            var uri = GetUriFromPath(operationalWsConfig.Path, null, domainId);
            var queryString = new QueryString();
            var loggedQueryString = new QueryString();
            if (!string.IsNullOrEmpty(domainId))
            {
                queryString.Add("domain", domainId);
                loggedQueryString.Add("domain", domainId);
            }
            if (databaseSourceAndAdminCredentials != null) 
            {
                // If any one of the three SQL values is non-empty, all three are added, including
                // any that are null or empty.
                if (!string.IsNullOrEmpty(databaseSourceAndAdminCredentials.SqlUsername)|| !string.IsNullOrEmpty(databaseSourceAndAdminCredentials.SqlPassword)|| !string.IsNullOrEmpty(databaseSourceAndAdminCredentials.SqlSource))
                {
                    queryString.Add("sqlUsername", databaseSourceAndAdminCredentials.SqlUsername);
                    loggedQueryString.Add("sqlUsername", databaseSourceAndAdminCredentials.SqlUsername);

                    queryString.Add("sqlPassword", databaseSourceAndAdminCredentials.SqlPassword);
                    loggedQueryString.Add("sqlPassword", "********");

                    queryString.Add("sqlSource", databaseSourceAndAdminCredentials.SqlSource);
                    loggedQueryString.Add("sqlSource", databaseSourceAndAdminCredentials.SqlSource);
                }
                // The admin pair follows the same all-or-nothing rule, triggered by either the
                // username or the password being non-empty.
                if (!string.IsNullOrEmpty(databaseSourceAndAdminCredentials.AdminUsername) || !string.IsNullOrEmpty(databaseSourceAndAdminCredentials.AdminPassword))
                {
                    queryString.Add("AdminUsername", databaseSourceAndAdminCredentials.AdminUsername);
                    loggedQueryString.Add("AdminUsername", databaseSourceAndAdminCredentials.AdminUsername);

                    queryString.Add("AdminPassword", databaseSourceAndAdminCredentials.AdminPassword);
                    loggedQueryString.Add("AdminPassword", "********");
                }
            }
            if (force)
            {
                queryString.Add("force", "true");
                loggedQueryString.Add("force", "true");
            }

            var queryStringText = queryString.ToString();
            var loggedQueryStringText = loggedQueryString.ToString();
            // For example, with only a domain, the log says "with parameters" followed by the
            // domain pair; with no options at all, it says "without parameters" followed by
            // nothing.
            var hasQuery = loggedQueryStringText == "" ? "without" : "with";
            _log.ReportDebug("Running Install on " + uri + " " + hasQuery + " parameters " + loggedQueryStringText);
            if (IsSoapService(operationalWsConfig.Path))
            {
                return Map(CreateChannel(operationalWsConfig, uri).Install(queryStringText));
            }
            else
            {
                var operationalApi = new OperationalApiGateway(operationalWsConfig);
                // The API gateway is given the original arguments, so the query strings built
                // above serve only the debug log on this branch.
                return operationalApi.Install(operationalWsConfig, domainId, databaseSourceAndAdminCredentials, force);
            }
        }

        public OperationalWsResult PerformDiagnostics(OperationalWsConfig operationalWsConfig, string mode, string domainId = null)
        {
            // Mode goes into the URI only. The SOAP PerformDiagnostics call takes no arguments, so
            // the URI is the only way mode and domain reach that service.
            var uri = GetUriFromPath(operationalWsConfig.Path, mode, domainId);

            _log.ReportDebug("Running Diagnostics on " + uri);
            if (IsSoapService(operationalWsConfig.Path))
            {
                return Map(CreateChannel(operationalWsConfig, uri).PerformDiagnostics());
            }
            else
            {
                var operationalApi = new OperationalApiGateway(operationalWsConfig);
                return operationalApi.PerformDiagnostics(operationalWsConfig, mode, domainId);
            }
        }

        protected static OperationalWsResult Map(InstallationResult result)
        {
            return ResultTranslator.Map(result);
        }

        protected static OperationalWsResultStep Map(InstallationStep installationStep)
        {
            return ResultTranslator.Map(installationStep);
        }

        protected static OperationalWsResult Map(DiagnosticsResult result)
        {
            return ResultTranslator.Map(result);
        }

        /// <summary>
        /// The scheme test uses the configured path, not the built URI, and ignores case. Being
        /// virtual, this lets a subclass supply its own channel.
        /// </summary>
        protected virtual IOperationalService CreateChannel(OperationalWsConfig operationalWsConfig, string uri)
        {
            return operationalWsConfig.Path.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                ? CreateChannelHttps(operationalWsConfig, uri)
                : CreateChannelHttp(operationalWsConfig, uri);            
        }

        private IOperationalService CreateChannelHttp(OperationalWsConfig operationalWsConfig, string uri)
        {
            var context = new ExecutionContext();
            if (operationalWsConfig.Authenticate) {
                AddCredentialsToContext(context);
                // The authenticated HTTP factory gets an extra true argument that the HTTPS
                // variant does not pass. Keep that difference if these two methods are ever
                // merged.
                return new InternalLongRunningChannelFactory<BasicHttpBinding>(AuthenticationScheme.SspiNegotiate, true)
                    .CreateAuthenticatedChannel<IOperationalService>(uri, context);
            }
            return new InternalLongRunningChannelFactory<BasicHttpBinding>(AuthenticationScheme.Anonymous)
                .CreateChannel<IOperationalService>(uri, context);
        }

        private IOperationalService CreateChannelHttps(OperationalWsConfig operationalWsConfig, string uri)
        {
            var context = new ExecutionContext();
            if (operationalWsConfig.Authenticate)
            {
                AddCredentialsToContext(context);
                return new InternalLongRunningChannelFactory<BasicHttpsBinding>(AuthenticationScheme.SspiNegotiate)
                    .CreateAuthenticatedChannel<IOperationalService>(uri, context);
            }
            return new InternalLongRunningChannelFactory<BasicHttpsBinding>(AuthenticationScheme.Anonymous)
                .CreateChannel<IOperationalService>(uri, context);
        }

        /// <summary>
        /// Reads the deploy username and password through out parameters and stores them under the
        /// UserId and Password keys of the execution context, which is then passed to the channel
        /// factory.
        /// </summary>
        private void AddCredentialsToContext(IExecutionContext context)
        {
            string username,password;
            _environmentConfigRepository.GetDeployCredentials(out username, out password);
            context.Properties["UserId"] = username;
            context.Properties["Password"] = password;
        }

        protected static string GetUriFromPath(string path, string mode, string domainId)
        {
            var uri = new StringBuilder(path);

            AppendQueryParameter(uri, "domain", domainId);
            AppendQueryParameter(uri, "mode", mode);
            

            return uri.ToString();
        }

        private static void AppendQueryParameter(StringBuilder uri, string key, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                uri.Append(uri.ToString().Contains("?") ? "&" : "?");
                uri.AppendFormat("{0}={1}", key, value);
            }
        }
        private static bool IsSoapService(string path)
        {
            return !IsApi(path);
        }

        private static bool IsApi(string path)
        {
            path = path ?? string.Empty;
            return path.EndsWith("api/v1/operational", StringComparison.OrdinalIgnoreCase) ||
                path.EndsWith("api/v1/operational/", StringComparison.OrdinalIgnoreCase);
        }
    }
}

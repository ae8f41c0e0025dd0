/*
 * Runs two administrative operations against service hosts that the system configuration domain
 * registers under one endpoint name, and reports each outcome as a FeatureResult. Both operations
 * read the system domain through the configuration manager, build a DiagnosticInfo from that
 * reader, and look up hosts by the endpoint name fixed at construction. Install acts on one host
 * through OperationalServiceActions. ResetConfiguration acts on every matched host through
 * ResetManager under a chosen domain. Each step appends a FeatureMessage, and the overall Success
 * is computed last from all message flags.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Meta;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using System;
using System.Linq;

namespace PRIVITIA.Welfare.Common.Web.Services.Actions
{
    public class DiagnosticEndpointAction
    {
        private readonly IConfigurationManager _configurationManager;
        private readonly String _endpointName;

        public DiagnosticEndpointAction(String endpointName)
            : this(endpointName, ConfigurationManager.Instance)
        {
        }

        /// <summary>
        /// Rejects a null or empty endpoint name because every host lookup in Install and
        /// ResetConfiguration is keyed on it; the configuration manager is stored as given.
        /// </summary>
        public DiagnosticEndpointAction(String endpointName, IConfigurationManager configurationManager)
        {
            if (endpointName == null)
                throw new ArgumentNullException("endpointName");
            if (endpointName.Length == 0)
                throw new ArgumentException("empty endpointName is not supported", endpointName);
            _endpointName = endpointName;
            _configurationManager = configurationManager;
        }

        /// <summary>
        /// Installs on exactly one host: the first that FindHosts returns for the endpoint name;
        /// later matches are ignored. The parameters string goes through unchanged to
        /// OperationalServiceActions.Install.
        /// </summary>
        public FeatureResult Install(String parameters = "")
        {
            var result = new FeatureResult();
            var reader = _configurationManager.GetReader(ConfigurationManager.SystemDomainId);
            var diagnosticInfo = new DiagnosticInfo(reader, new EnvironmentInfo(reader));

            // FirstOrDefault yields null when no host is registered, and the next branch reports
            // that as a failed message rather than an exception.
            var endpoint = diagnosticInfo.FindHosts(_endpointName).FirstOrDefault();

            if (endpoint == null)
            {
                result.Messages.Add(new FeatureMessage
                                    {
                                        Message = String.Format("No endpoint with name {0} registered", _endpointName),
                                        Success = false
                                    });
            }
            else
            {
                try
                {
                    // Exceptions from building the actions or from Install are caught and become a
                    // failed message carrying ex.Message, so a FeatureResult is returned either
                    // way.
                    var actions = new OperationalServiceActions(new ExecutionContext(new GenericConfigurationDomain()));

                    if (actions.Install(endpoint.EndpointAddress, parameters))
                        result.Messages.Add(
                            new FeatureMessage
                            {
                                Message = String.Format("Installed using {0}", endpoint.EndpointAddress),
                                Success = true
                            });
                    else
                        result.Messages.Add(
                            new FeatureMessage
                            {
                                Message =
                                    String.Format("Failed to install using {0}. See SysLog for details.",
                                                  endpoint.EndpointAddress),
                                Success = false
                            });
                }
                catch (Exception ex)
                {
                    result.Messages.Add(new FeatureMessage
                                        {
                                            Message =
                                                String.Format(
                                                    "Failed to install using {0} due to: {1}. See SysLog for details.",
                                                    endpoint.EndpointAddress, ex.Message),
                                            Success = false
                                        });
                }
            }

            // Every path above adds exactly one message, so Success here mirrors that single
            // message.
            result.Success = result.Messages.All(m => m.Success);

            return result;
        }

        public FeatureResult ResetConfiguration(Boolean includeCurrentHost = false)
        {
            return ResetConfiguration(ConfigurationManager.SystemDomainId, includeCurrentHost);
        }

        /// <summary>
        /// The first message is always a successful header naming the domain, the current host's
        /// FQDN and the flag. Messages is therefore never empty, and Success depends only on the
        /// per-host messages that follow.
        /// </summary>
        public FeatureResult ResetConfiguration(String domainId, Boolean includeCurrentHost = false)
        {
            var result = new FeatureResult();
            var currentHost = new EnvironmentInfo(_configurationManager.GetReader(ConfigurationManager.SystemDomainId)).Fqdn;
            result.Messages.Add(new FeatureMessage
                                {
                                    Message =
                                        String.Format(
                                            "Reset configuration for domain {0}. Include current host {1}: {2}",
                                            domainId, currentHost, includeCurrentHost),
                                    Success = true
                                });

            var reader = _configurationManager.GetReader(ConfigurationManager.SystemDomainId);
            var diagnosticInfo = new DiagnosticInfo(reader, new EnvironmentInfo(reader));
            // includeCurrentHost picks FindHosts or FindOtherHosts. If the chosen call yields no
            // hosts, the loop adds nothing and the result succeeds on the header message alone.
            var hosts = includeCurrentHost ? diagnosticInfo.FindHosts(_endpointName) : diagnosticInfo.FindOtherHosts(_endpointName);
            foreach (var endpoint in hosts)
            {
                // A fresh ResetManager and ExecutionContext are built for each host, bound to the
                // requested domainId rather than the system domain used for the lookup.
                var newConfigurationResult =
                    new ResetManager(new ExecutionContext(new GenericConfigurationDomain(domainId)))
                        .ResetApplicationConfiguration(endpoint.EndpointAddress);

                // Only MetaServiceResultCode.Error counts as failure; any other code is reported
                // as a successful reset. Nothing here catches exceptions, so a host that throws
                // ends the loop and the exception reaches the caller.
                if (newConfigurationResult.Code == MetaServiceResultCode.Error)
                    result.Messages.Add(
                        new FeatureMessage
                        {
                            Message =
                                String.Format("Failed to reset configuration on {0} {1}",
                                              endpoint.EndpointAddress, newConfigurationResult.Text),
                            Success = false
                        });
                else result.Messages.Add(
                    new FeatureMessage
                    {
                        Message =
                            String.Format("Reset configuration on {0}", endpoint.EndpointAddress),
                        Success = true
                    });
            }

            result.Success = result.Messages.All(m => m.Success);

            return result;
        }
    }
}

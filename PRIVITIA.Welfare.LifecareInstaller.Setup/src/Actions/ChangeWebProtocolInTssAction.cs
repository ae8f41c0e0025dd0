/*
 * Writes the public service addresses into the TSS product object "TCC.Konfiguration", using the
 * scheme that GetWebProtocol derives from the certificate thumbprints. The role is a flag set, so
 * one server can write the core, business rules processor and portal groups in turn. Business
 * rules processor addresses are written only for subsystems enabled on this server. Every write
 * overwrites the existing value. The first failed write throws, and later keys are then not
 * written.
 */
using System;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class ChangeWebProtocolInTssAction
    {
        private readonly IInstallationParameters _installationParameters;
        /// <summary>
        /// Flag value tested with HasFlag, so a combined role passes each matching check.
        /// </summary>
        private readonly ServerRole _serverRole;
        private readonly ISecurityService _securityService;
        private readonly string _certificateThumbprintForDefaultWebSite;
        private readonly string _certificateThumbprintForServices;
        private readonly LoadBalancerType _loadBalancerTypeForDefaultWebSite;

        public ChangeWebProtocolInTssAction(IInstallationParameters installationParameters, ServerRole serverRole, ISecurityService securityService, string certificateThumbprintForDefaultWebSite, string certificateThumbprintForServices, LoadBalancerType loadBalancerTypeForDefaultWebSite)
        {
            _installationParameters = installationParameters;
            _serverRole = serverRole;
            _securityService = securityService;
            _certificateThumbprintForDefaultWebSite = certificateThumbprintForDefaultWebSite;
            _certificateThumbprintForServices = certificateThumbprintForServices;
            _loadBalancerTypeForDefaultWebSite = loadBalancerTypeForDefaultWebSite;
        }

        public void ChangeProtocol()
        {
            // Opened with ReadWriteCreate, and disposed when ChangeProtocol returns or throws.
            using var tccSettings = _securityService.OpenObject("TCC.Konfiguration", SecurityObjectType.Product, OpenAttribute.ReadWriteCreate);

            // Scheme for the service ports, derived with no load balancer.
            var protocol = InstallationParametersUtil.GetWebProtocol(LoadBalancerType.None, _certificateThumbprintForServices);
            // Scheme for the default web site. It uses that site's own load balancer type and
            // thumbprint, and only IntranetBase uses it.
            var protocolForDefaultWebSite = InstallationParametersUtil.GetWebProtocol(_loadBalancerTypeForDefaultWebSite, _certificateThumbprintForDefaultWebSite);

            if (_serverRole.HasFlag(ServerRole.WebApplication))
            {
                var publicCoreAddressHost = InstallationParametersUtil.GetPublicAddressHost(_installationParameters, "CoreBase", "");

                WriteAddressToTss(tccSettings, "WeAgent", "ForwardProxyDomain", $"{protocol}://{publicCoreAddressHost}:23610/ForwardProxy/");
                WriteAddressToTss(tccSettings, "Metaservice", "URI", $"{protocol}://{publicCoreAddressHost}:23610");

                WriteAddressToTss(tccSettings, "WebServer", "VelletecServicesBase", $"{protocol}://{publicCoreAddressHost}:23610");
                WriteAddressToTss(tccSettings, "WebServer", "WeServicesBase", $"{protocol}://{publicCoreAddressHost}:23612");
                WriteAddressToTss(tccSettings, "WebServer", "InfrastructureServicesBase", $"{protocol}://{publicCoreAddressHost}:23611");
            }

            if (_serverRole.HasFlag(ServerRole.BusinessRulesProcessor))
            {
                // The enabled checks below are made for this server, not for the whole
                // installation.
                var server = InstallationParametersUtil.GetThisServer(_installationParameters);
                var publicApplicationAddressHost = InstallationParametersUtil.GetPublicAddressHost(_installationParameters, "ApplicationBase", "");

                if (_installationParameters.IsEnabled(SubSystem.Population, server))
                {
                    WriteAddressToTss(tccSettings, "WebServer", "PopulationServicesBase", $"{protocol}://{publicApplicationAddressHost}:23110");
                    WriteAddressToTss(tccSettings, "WebServer", "WePopulationServicesBase", $"{protocol}://{publicApplicationAddressHost}:23612");
                }

                if (_installationParameters.IsEnabled(SubSystem.FamilyCare, server))
                {
                    WriteAddressToTss(tccSettings, "WebServer", "FamilyCareServicesBase", $"{protocol}://{publicApplicationAddressHost}:23114");
                    WriteAddressToTss(tccSettings, "WebServer", "WeFamilyCareServicesBase", $"{protocol}://{publicApplicationAddressHost}:23612");
                    WriteAddressToTss(tccSettings, "FC.WebHost", "URI", $"{protocol}://{publicApplicationAddressHost}:23612/WESE.FC.ServiceHost/");
                }

                if (_installationParameters.IsEnabled(SubSystem.ElderlyCare, server))
                {
                    WriteAddressToTss(tccSettings, "WebServer", "ElderlyCareServicesBase", $"{protocol}://{publicApplicationAddressHost}:23116");
                    WriteAddressToTss(tccSettings, "WebServer", "WeElderlyCareServicesBase", $"{protocol}://{publicApplicationAddressHost}:23612");
                    WriteAddressToTss(tccSettings, "EC.WebHost", "URI", $"{protocol}://{publicApplicationAddressHost}:23612/WE.ElderlyCare.WebHost/");
                    WriteAddressToTss(tccSettings, "Vooservice", "URI", $"{protocol}://{publicApplicationAddressHost}:23116");
                }

                if (_installationParameters.IsEnabled(SubSystem.PlanningEC, server))
                {
                    WriteAddressToTss(tccSettings, "WebServer", "WeEcPlanningServicesBase", $"{protocol}://{publicApplicationAddressHost}:23612");
                }

                if (_installationParameters.IsEnabled(SubSystem.Education, server))
                {
                    WriteAddressToTss(tccSettings, "WebServer", "EducationServicesBase", $"{protocol}://{publicApplicationAddressHost}:23112");
                    WriteAddressToTss(tccSettings, "WebServer", "WeEducationServicesBase", $"{protocol}://{publicApplicationAddressHost}:23612");
                }
            }

            if (_serverRole.HasFlag(ServerRole.PortalServer))
            {
                var publicPortalAddressHost = InstallationParametersUtil.GetPublicAddressHost(_installationParameters, "IntranetBase", "");

                // Written without a port, unlike every other address here.
                WriteAddressToTss(tccSettings, "WebServer", "IntranetBase", $"{protocolForDefaultWebSite}://{publicPortalAddressHost}");
            }
        }

        private static void WriteAddressToTss(ISecurityObject tssObject, string section, string key, string address)
        {
            // Write returning false becomes an exception naming the object id, section and key.
            if (tssObject.Write(section, key, address, WriteAttribute.Overwrite) == false)
            {
                throw new Exception($"Failed to write key({tssObject.Id}/{section}/{key}).");
            }
        }
    }
}

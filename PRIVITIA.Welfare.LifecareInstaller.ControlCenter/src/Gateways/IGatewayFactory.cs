/*
 * Hands out the control center's gateways, configuration readers and writers, and artifact
 * repositories from one place. Each method binds the object it returns to the context it takes,
 * such as a domain id, a network name, installation directories, installation parameters or
 * security-service credentials. The factory also carries a settable TssUser value, which every
 * caller that shares the same instance can see.
 */
using WE.Deploy.Gateways;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.Common.Configuration;
using WE.Deploy.DAL;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public interface IGatewayFactory
    {
        string TssUser { get; set; }

        ISysLogGateway GetSysLogGateway(ExecutionContext executionContext);
        IAuditlogGateway GetAuditlogGateway(ExecutionContext executionContext);
        IOperationalWsGateway GetOperationalWsGateway(InstallationDirectories installationDirectories);
        /// <summary>
        /// Same as the previous overload, but it also takes an ILog for the gateway.
        /// </summary>
        IOperationalWsGateway GetOperationalWsGateway(InstallationDirectories installationDirectories, ILog log);
        IFeatureGateway GetFeatureGateway(string domainId);
        IEnvironmentGateway GetEnvironmentGateway(string network);
        IEnvironmentGateway GetEnvironmentGatewayNoCache(string network);
        IAccessDnsServiceGateway GetAccessDnsGateway(string network);
        ICertificateForSAMLconfigChangeGateway GetThumbprintForSAMLConfigGateway();
        IAccessDnsServiceGateway GetAccessDnsGatewayNoCache(string network);
        IIisApplicationGateway GetIisApplicationGateway();
        IPackageGateway GetPackageGateway();
        System.Uri GetPackageDatabaseUri();
        IConfigurationReader2 GetReader(string domainId);
        IConfigurationWriter GetWriter(string domainId);
        /// <summary>
        /// This method and GetWorkstationGateway take the same name server, login, password, domain
        /// id and role. WorkstationGateway uses them to connect and activate that role at the start
        /// of each operation.
        /// </summary>
        IGemFlagGateway GetGemFlagGateway(string nameServer, string login, string tssPassword, string tssDomainId, string tssRole);
        IWorkstationGateway GetWorkstationGateway(string nameServer, string login, string tssPassword, string tssDomainId, string tssRole);
        IArtifactRepository CreateArtifactRepository(IInstallationParameters installationParameters, string afRepositoryName = null);
    }
}

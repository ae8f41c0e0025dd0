/*
 * The meta service domain operations the installer needs, over PRIVITIA.Welfare.Common.Meta.DomainManager.
 */
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Meta;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public interface IDomainManager
    {
        void CreateDomain(string domainId, string domainName, string defaultCulture);
    }

    public class DomainManager : IDomainManager
    {
        private readonly Welfare.Common.Meta.DomainManager _domainManager;

        public DomainManager(ExecutionContext executionContext)
        {
            _domainManager = new Welfare.Common.Meta.DomainManager(executionContext);
        }

        // The new domain is described by its name and has no TSS domain of its own.
        public void CreateDomain(string domainId, string domainName, string defaultCulture)
        {
            _domainManager.CreateDomain(domainId, domainName, domainName, null, defaultCulture);
        }
    }
}

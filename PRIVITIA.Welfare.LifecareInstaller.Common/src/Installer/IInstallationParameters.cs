/*
 * Declares the installer's parameter store, with values held at global, domain,
 * domain-and-subsystem, customer, host and server-role scope. Each scope has an add, a single-key
 * get with a caller-chosen fallback, and a get-all that yields key/value pairs. Next to these sit
 * domain and subsystem enablement, maintenance-job parameters, public addresses, a RabbitMQ
 * configuration, scripts per type and domain, e-mail lists and the installation type. Save takes
 * an optional path.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public interface IInstallationParameters
    {
        /// <summary>
        /// The culture argument may be left out, in which case it arrives as null. Each domain is
        /// added with both a domain id and a meta domain id.
        /// </summary>
        void AddDomainName(string domainId, string metaDomainId, string culture = null);

        IEnumerable<string> DomainNames { get; }

        IEnumerable<string> AllDomainNames { get; }

        /// <summary>
        /// Enablement is recorded against a domain and a subsystem together, not against the
        /// subsystem alone.
        /// </summary>
        void AddSubSystem(string domain, SubSystem subSystem, bool enabled);

        bool IsEnabled(SubSystem subSystem, string hostname);

        bool IsEnabledDomain(string domainId);

        /// <summary>
        /// Narrows IsEnabledDomain(domainId) by subsystem and, optionally, by host. An omitted
        /// hostname arrives as null.
        /// </summary>
        bool IsEnabledDomain(string domainId, SubSystem subSystem, string hostname = null);

        void EnableDomain(string domainId, bool enable);

        void AddValue(string key, string value);

        string GetValue(string key, string defaultValue = "");

        IEnumerable<KeyValuePair<string, string>> GetValues();

        void AddDomainValue(string domainId, string key, string value);

        void AddDomainValue(string domainId, SubSystem subSystem, string key, string value);

        string GetDomainValue(string domainId, string key, string defaultValue = "");

        IEnumerable<KeyValuePair<string, string>> GetDomainValues(string domainId);

        string GetDomainValue(string domainId, SubSystem subSystem, string key, string defaultValue = "");

        IEnumerable<KeyValuePair<string, string>> GetDomainValues(string domainId, SubSystem subSystem);

        IEnumerable<string> CustomerNames { get; }

        void AddCustomerValue(string customerName, string key, string value);

        string GetCustomerValue(string customerName, string key, string defaultValue = "");

        IEnumerable<KeyValuePair<string, string>> GetCustomerValues(string customerName);

        IEnumerable<string> HostNames { get; }

        void AddHostValue(string hostname, string key, string value);

        string GetHostValue(string hostname, string key, string defaultValue = "");

        IEnumerable<KeyValuePair<string, string>> GetHostValues(string hostname);

        /// <summary>
        /// ServerRole is a [Flags] enum, so a combined value such as WebServer | CoreServer (8 | 1
        /// = 9) can be passed as a single role key.
        /// </summary>
        void AddRoleValue(ServerRole serverRole, string key, string value);

        string GetRoleValue(ServerRole serverRole, string key, string defaultValue = "");

        IEnumerable<KeyValuePair<string, string>> GetRoleValues(ServerRole serverRole);

        bool DoMaintenanceJobExist(string name);

        string GetMaintenanceJobParameter(string name, string key, string defaultValue = "");

        /// <summary>
        /// Addresses are added under a subsystem and key, but GetPublicAddress looks one up by key
        /// alone.
        /// </summary>
        void AddPublicAddress(SubSystem system, string key, string value);

        IEnumerable<PublicAddress> GetPublicAddresses(SubSystem system);

        string GetPublicAddress(string key);

        RabbitMqConfiguration GetRabbitMqConfiguration();

        void AddRabbitMqConfiguration(RabbitMqConfiguration rabbitMqConfiguration);

        IEnumerable<string> GetScript(ScriptType type, string domain);

        IEnumerable<string> GetEmails();

        IEnumerable<string> GetEmails(string installer);

        string GetParameterSource();

        void SetInstallationType(string installationType);

        void DisableSystems(string[] systems);

        string GetSingleDomain();

        void SetSingleDomain(string domain);

        /// <summary>
        /// Takes one positional flag per hideable subsystem, so swapping two arguments hides the
        /// wrong subsystem. Named arguments guard against that.
        /// </summary>
        void HideSubSystems(bool hidePopulation, bool hideFamilyCare, bool hideEducation, bool hideElderlyCare, bool hideEcPlanning);

        void Save(string path = null);
    }
}

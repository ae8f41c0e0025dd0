/*
 * Groups a domain's name, meta domain and license key with one DatabaseConfiguration for each
 * SubSystem.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    public class DomainConfiguration
    {
        public string Domain { get; set; }
        public string MetaDomain { get; set; }
        public string LicenseKey { get; set; }
        public Dictionary<SubSystem, DatabaseConfiguration> DatabaseConfigurations { get; private set; }

        public DomainConfiguration()
        {
            // The dictionary is created here and has a private setter, so callers fill this same
            // instance rather than replace it. Each SubSystem key can appear only once.
            DatabaseConfigurations = new Dictionary<SubSystem, DatabaseConfiguration>();
        }
    }
}

/*
 * Contract holding settings shared across a database install: package root and current directory,
 * license, script names, version table, subsystem, schema, role lists and a stream Encoding.
 */
using System.Text;
using System.Collections.Generic;
using ArtifactRole = PRIVITIA.Welfare.Common.Data.Configuration.ArtifactRole;

namespace WE.Deploy.Interfaces
{
    public interface IDatabaseInstallContext
    {
        string PackageRootPath { get; set; }
        ILicenseFile License { get; }
        string NewInstallationScript { get; set; }
        string DefaultScriptDirectory { get; set; }
        string ProductVersionTable { get; set; }
        string SubSystem { get; set; }
        string CurrentDirectory { get; set; }
        bool CreateV0Views { get; set; }
        /// <summary>
        /// Both role lists are settable List&lt;string&gt; properties, so callers can replace a
        /// list or change it in place.
        /// </summary>
        List<string> LasRoles { get; set; }
        List<string> AnvRoles { get; set; }
        string DatabaseSchema { get; set; }
        Encoding StreamEncoding { get; set; }
    }
}

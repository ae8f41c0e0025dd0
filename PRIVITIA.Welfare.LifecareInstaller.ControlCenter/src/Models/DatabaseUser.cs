using System.Collections.Generic;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    public class LocalConfigPasswordChange
    {
        public string FilePath { get; set; }
        public string Key { get; set; }
        public PasswordCryptType Type { get; set; }
    }

    public class TssPasswordChange
    {
        public string TssDomain { get; set; }
        public string TssObject { get; set; }
        public string TssSection { get; set; }
        public string TssKey { get; set; }
        public PasswordCryptType Type { get; set; }
    }

    public class MetaPasswordChange
    {
        public string MetaDomain { get; set; }
        public string Key { get; set; }
        public PasswordCryptType Type { get; set; }
        public bool Mandatory { get; set; }
    }

    public class DatabaseUser
    {
        /// <summary>
        /// Name of domain user (with domain, not "@domain")
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// ServerInstance where original account name is stored
        /// </summary>
        public string ServerInstance { get; }

        /// <summary>
        /// List of TSS Settings that stores this password
        /// </summary>
        public List<TssPasswordChange> TssPasswordChanges { get; set; }

        /// <summary>
        /// List of Meta Settings that stores this password
        /// </summary>
        public List<MetaPasswordChange> MetaPasswordChanges { get; set; }

        /// <summary>
        /// List of Local config settings that stores this password
        /// </summary>
        public List<LocalConfigPasswordChange> LocalConfigPasswordChanges { get; set; }

        /// <summary>
        /// ctor
        /// </summary>
        public DatabaseUser(string name, string serverInstance)
        {
            Name = name;
            ServerInstance = serverInstance;
            TssPasswordChanges = new List<TssPasswordChange>();
            MetaPasswordChanges = new List<MetaPasswordChange>();
            LocalConfigPasswordChanges = new List<LocalConfigPasswordChange>();
        }
    }
}

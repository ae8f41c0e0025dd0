/*
 * Holds Active Directory connection and provisioning settings, and derives values from
 * DomainContainer, a comma-separated path whose "ou=" components are matched without regard to
 * case. NrOfOuLevels counts those components, and GetNodeOuName reads one of them by position.
 * EnvironmentType and CustomerName are built on GetNodeOuName, using positions 0 and 1.
 * IsCompleteForConnect and IsComplete report whether the fields needed to bind, or to provision,
 * are filled in, and GetLdapConnectionString joins server and container into an LDAP path.
 */
using System;
using PRIVITIA.Welfare.Common;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
    public class AdSettings
    {
        private string _homeDirctoryRoot;

        #region Constructors

        /// <summary>
        /// Every string starts empty rather than null, so the HomeDirectoryRoot getter and the
        /// DomainContainer parsing can run on a new instance.
        /// </summary>
        public AdSettings()
        {
            DnsConnectString = string.Empty;
            DnsConnectType = string.Empty;
            DomainContainer = string.Empty;
            User = string.Empty;
            Password = string.Empty;
            TemplateUser = string.Empty;
            HomeDirectoryRoot = string.Empty;
            HomeDrive = string.Empty;
            Company = string.Empty;
            ProvisioningVersion = string.Empty;
        }
        public AdSettings(AdSettings adSettings)
        {
            DnsConnectString = adSettings.DnsConnectString;
            DnsConnectType = adSettings.DnsConnectType;
            DomainContainer = adSettings.DomainContainer;
            User = adSettings.User;
            Password = adSettings.Password;
            TemplateUser = adSettings.TemplateUser;
            // Reads through the getter, so the copy stores the root with its trailing backslash
            // already added.
            HomeDirectoryRoot = adSettings.HomeDirectoryRoot;
            HomeDrive = adSettings.HomeDrive;
            Company = adSettings.Company;
            ProvisioningVersion = adSettings.ProvisioningVersion;
        }


        #endregion

        #region Properties

        public string DnsConnectString { get; set; }
        public string DnsConnectType { get; set; }
        public string DomainContainer { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string TemplateUser { get; set; }

        /// <summary>
        /// The getter appends one backslash when it is missing, so \\srv\home becomes \\srv\home\;
        /// an empty value stays empty, and a null value makes the getter throw.
        /// </summary>
        public string HomeDirectoryRoot {
            get
            {
                if(_homeDirctoryRoot.Length > 0 && !_homeDirctoryRoot.EndsWith("\\"))
                {
                    return _homeDirctoryRoot + "\\";
                }
                else
                {
                    return _homeDirctoryRoot;
                }
            }
            set { _homeDirctoryRoot = value; }
        }

        public string HomeDrive { get; set; }
        public string Company { get; set; }
        public string ProvisioningVersion { get; set; }

        public string EnvironmentType
        {
            get
            {
                // The first "ou=" component must begin with "users" in any case. "Users" alone
                // gives "Prod", and "UsersDev" gives "Dev", keeping the casing of the characters
                // after the first five. A container with no "ou=" component yields an empty name,
                // so the check throws.
                var okOu = GetNodeOuName(0);

                if (!okOu.ToLower().StartsWith("users"))
                {
                    throw new Exception("Invalid organizational unit name for users.");
                }

                return okOu.ToLower().Equals("users") ? "Prod" : okOu.Substring(5);
            }
        }

        public string CustomerName
        {
            // Returns the second "ou=" component, or empty when there are fewer than two.
            get { return GetNodeOuName(1); }
        }


        private int NrOfOuLevels
        {
            get
            {
                // Splitting the lowercased container on "ou=" gives one piece more than there are
                // matches: "OU=UsersDev,OU=Acme,DC=corp" splits into three pieces, which gives two
                // levels.
                return DomainContainer.ToLower().Split(new[] { "ou=" }, StringSplitOptions.None).Length - 1;
            }
        }

        #endregion

        #region Methods

        public bool IsCompleteForConnect()
        {
            return !string.IsNullOrEmpty(DnsConnectString) &&
                   !string.IsNullOrEmpty(DomainContainer) &&
                   !string.IsNullOrEmpty(User) &&
                   !string.IsNullOrEmpty(Password);
        }

        public bool IsComplete()
        {
            var complete = IsCompleteForConnect() &&
                           !string.IsNullOrEmpty(HomeDirectoryRoot) &&
                           !string.IsNullOrEmpty(HomeDrive) &&
                           !string.IsNullOrEmpty(Company);

            // Convert.ToInt32 throws on a non-numeric version; only version 1 also requires
            // TemplateUser.
            if (!string.IsNullOrEmpty(ProvisioningVersion) && Convert.ToInt32(ProvisioningVersion) == 1)
            {
                complete &= !string.IsNullOrEmpty(TemplateUser);
            }
            return complete;
        }

        public string GetLdapConnectionString()
        {
            return string.Format("LDAP://{0}/{1}", DnsConnectString, DomainContainer);
        }

        public string GetParentOu()
        {
            try
            {
                // With two or more levels, the first component is cut off at the first comma, so
                // "OU=UsersDev,OU=Acme,DC=corp" gives "OU=Acme,DC=corp". Any failure, such as a
                // null container, is replaced by a generic exception that drops the original.
                return NrOfOuLevels < 2 
                    ? DomainContainer 
                    : DomainContainer.Substring(DomainContainer.IndexOf(',') + 1).Trim();
            }
            catch (Exception)
            {
                throw new Exception("Invalid DomainContainer.");
            }
        }

        public string GetTopLevelOu()
        {
            try
            {
                // Keeps everything from the last "ou=" to the end, for example "OU=Acme,DC=corp".
                // Without any "ou=", the index is -1 and Substring throws.
                return DomainContainer.Substring(DomainContainer.LastIndexOf("ou=", StringComparison.CurrentCultureIgnoreCase)).Trim();
            }
            catch (Exception)
            {
                throw new Exception("Invalid DomainContainer.");
            }
        }

        public string GetNodeOuName(int nodeLevel)
        {
            try
            {
                // Levels are zero-based, so level n exists only when at least n+1 components are
                // present.
                if (NrOfOuLevels <= nodeLevel)
                {
                    return string.Empty;
                }
                // Adding 3 skips the three characters of "ou=", so the name starts just after the
                // equals sign.
                var indexOuStart = StringUtil.IndexOfNth(DomainContainer, "ou=", StringComparison.CurrentCultureIgnoreCase, nodeLevel + 1) + 3;
                // The end is the first comma after the start, converted back to an index in the
                // whole string. If no comma follows, the length comes out negative and Substring
                // throws, which surfaces as "Invalid DomainContainer."
                var indexOuEnd = DomainContainer.Substring(indexOuStart).IndexOf(',') + indexOuStart;
                return DomainContainer.Substring(indexOuStart, indexOuEnd - indexOuStart).Trim();
            }
            catch (Exception)
            {
                throw new Exception("Invalid DomainContainer.");
            }
        }

        #endregion

    }
}

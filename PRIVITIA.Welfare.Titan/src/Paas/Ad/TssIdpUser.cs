/*
 * Holds what is needed to name a user in AD. Setters validate the environment type, municipality
 * code and domain identifier and throw on bad values, while getters derive the SamAccountName,
 * principal name, name parts and group name from the stored fields. TssHandler builds instances
 * from configuration and user data, then attaches credentials.
 */
using System;
using System.Text.RegularExpressions;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
    public class TssIdpUser
    {
        private string _environmentType;
        private string _municiplaityCode;
        private string _domainIdentifier;
        private string _name;

        public TssIdpUser(string environmentType, 
                          string municipalityCode,
                          string domainIdentifier,
                          string tssId,  
                          string name, 
                          Credentials credentials)
        {
            EnvironmentType   = environmentType;
            MunicipalityCode  = municipalityCode;
            DomainIdentifier  = domainIdentifier;
            TssId             = tssId;
            Name              = name;
            Credentials       = credentials;
        }

        public TssIdpUser(string environmentType,
                          string municipalityCode,
                          string domainIdentifier,
                          string tssId,
                          string name)
        {
            EnvironmentType   = environmentType;
            MunicipalityCode  = municipalityCode;
            DomainIdentifier  = domainIdentifier;
            TssId             = tssId;
            Name              = name;
        }

        /// <summary>
        /// The copy gets its own Credentials object, so the source must have Credentials set.
        /// </summary>
        public TssIdpUser(TssIdpUser tssIdpUser)
        {
            EnvironmentType   = tssIdpUser.EnvironmentType;
            MunicipalityCode  = tssIdpUser.MunicipalityCode;
            DomainIdentifier  = tssIdpUser.DomainIdentifier;
            TssId             = tssIdpUser.TssId;
            Name              = tssIdpUser.Name;
            Credentials       = new Credentials
                                {
                                    Domain = tssIdpUser.Credentials.Domain,
                                    User = tssIdpUser.Credentials.User,
                                    Password = tssIdpUser.Credentials.Password
                                };
        }

        public string EnvironmentType
        {
            get => _environmentType;
            set
            {
                // Accepts a single D, P, T, U or Z, in either case, or an empty string.
                if (!Regex.Match(value, "^[DPTUZ]{1}$", RegexOptions.IgnoreCase).Success && value.Length > 0)
                {
                    throw new Exception("EnvironmentType has to be one of {PTUZ}, got " + value);
                }
                _environmentType = value;
            }
        }

        public string MunicipalityCode
        {
            private get => _municiplaityCode;
            set
            {
                // Exactly four digits are required, so an empty value throws. The Substring then
                // keeps the whole value.
                if (!Regex.Match(value, "^[0-9]{4}$", RegexOptions.IgnoreCase).Success)
                {
                    throw new Exception("MuniciplaityCode has to be in the form NNNN, got " + value);
                }
                _municiplaityCode = value.Substring(0, 4);
            }
        }

        public string DomainIdentifier
        {
            get => _domainIdentifier;
            set
            {
                // Accepts one letter optionally followed by one letter or digit, such as "A" or
                // "A1", or an empty string.
                if (!Regex.Match(value, "^[A-Z]{1}[A-Z0-9]{0,1}$", RegexOptions.IgnoreCase).Success && value.Length != 0)
                {
                    throw new Exception("EnvironmentType has to be zero or one letter, got " + value);
                }
                _domainIdentifier = value;
            }
        }

        public string TssId { get; set; }
        /// <summary>
        /// Replaces å/Å with '£', ä/Ä with '$' and ö/Ö with '€', so "bjö" becomes "bj€".
        /// </summary>
        public string TssIdSeCharactersReplaced 
            => TssId.Replace('å', '£')
                    .Replace('Å', '£')
                    .Replace('ä', '$')
                    .Replace('Ä', '$')
                    .Replace('ö', '€')
                    .Replace('Ö', '€');

        public string Name
        {
            private get => _name;
            // The name is trimmed on assignment. Its getter is private, so only the derived name
            // parts expose it.
            set => _name = value.Trim();
        }

        public Credentials Credentials { get; set; }

        public bool IsCompleteToFindAdUser()
        {
            return !String.IsNullOrEmpty(MunicipalityCode) && !String.IsNullOrEmpty(TssId);
        }

        /// <summary>
        /// For example, "P", "1234", "A" and TssId "bjö" give "P1234A_bj€". Empty EnvironmentType
        /// or DomainIdentifier values simply drop out.
        /// </summary>
        public string SamAccountName => $"{EnvironmentType}{MunicipalityCode}{DomainIdentifier}_{TssIdSeCharactersReplaced}";

        public string GivenName
        {
            get
            {
                // With exactly one comma, "Surname, Given" yields "Given". Otherwise the first
                // space-separated word is used.
                if (Name.Split(',').Length == 2)
                {
                    return Name.Split(',')[1].Trim();
                }
                return Name.Split(' ')[0];
            }
        }

        public string SurName
        {
            get
            {
                // A name with no space yields "" even when it contains a comma, so "Surname,Given"
                // has no surname. "Surname, Given" yields "Surname", and "Given Surname" yields
                // "Surname".
                if (Name.Split(' ').Length < 2)
                {
                    return "";
                }
                if (Name.Split(',').Length == 2)
                {
                    return Name.Split(',')[0];
                }
                return Name.Split(' ')[1];
            }
        }

        /// <summary>
        /// Requires Credentials to be set.
        /// </summary>
        public string UserPrincipalName => $"{SamAccountName}@{Credentials.Domain}";

        public string AdGroupName
        {
            get
            {
                var environmentTypeTail = "Prod";
                // These patterns are case-sensitive, so a lowercase type or an empty type falls
                // back to "Prod". For example, "T", "1234", "A" gives "All_1234A_ProdUtb".
                if (Regex.Match(EnvironmentType, "^[TU]{1}$").Success)
                    environmentTypeTail = "ProdUtb";
                else if (Regex.Match(EnvironmentType, "^[Z]{1}$").Success)
                    environmentTypeTail = "PreProd";
                else if (Regex.Match(EnvironmentType, "^[D]{1}$").Success)
                    environmentTypeTail = "Demo";
                return $"All_{MunicipalityCode}{DomainIdentifier}_{environmentTypeTail}";
            }
        }
    }
}

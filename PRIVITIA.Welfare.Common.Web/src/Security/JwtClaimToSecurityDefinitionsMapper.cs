/*
 * Converts JWT claims into a string dictionary of user properties. Each known claim type is copied
 * to its own key, but only when the value is non-empty. Only the first claim of each type is used,
 * and types are compared exactly, including case. PersonName and PersonId are derived with
 * fallbacks, so the order of the steps below matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using PRIVITIA.Welfare.Common.Validators;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public static class JwtClaimToSecurityDefinitionsMapper
    {

        public static Dictionary<String, String> MapJwtClaimsToSecurityDefinitions(ICollection<Claim> claims)
        {
            Dictionary<String, String> userProperties = new Dictionary<String, String>();

            #region Domain
            // The null-conditional lookups make every value null when claims is null, which gives
            // back an empty dictionary.
            string value_Domain = claims?.FirstOrDefault(c => c.Type == "domain_id")?.Value;

            if (!string.IsNullOrEmpty(value_Domain))
                userProperties["Domain"] = value_Domain;
            #endregion

            #region FederationProfile
            var value_FederationProfile = claims?.FirstOrDefault(c => c.Type == "federation_profile")?.Value;
            if (!string.IsNullOrEmpty(value_FederationProfile))
                userProperties["FederationProfile"] = value_FederationProfile;
            #endregion

            #region First name, SSN, etc..

            string value_FirstName = claims?.FirstOrDefault(c => c.Type == "given_name")?.Value;
            if (!string.IsNullOrEmpty(value_FirstName))
                userProperties["FirstName"] = value_FirstName;

            string value_LastName = claims?.FirstOrDefault(c => c.Type == "family_name")?.Value;
            if (!string.IsNullOrEmpty(value_LastName))
                userProperties["LastName"] = value_LastName;

            string value_PersonName = claims?.FirstOrDefault(c => c.Type == "name")?.Value;

            // given_name X and family_name Y yield "X Y". The name claim is used only when one of
            // those two is missing.
            if (!string.IsNullOrEmpty(value_FirstName) && !string.IsNullOrEmpty(value_LastName))
                userProperties["PersonName"] = value_FirstName + " " + value_LastName;
            else if (!string.IsNullOrEmpty(value_PersonName))
                userProperties["PersonName"] = value_PersonName;

            string value_IDPMethod = claims?.FirstOrDefault(c => c.Type == "idp_method")?.Value;

            if (!string.IsNullOrEmpty(value_IDPMethod))
                userProperties["IdpMethod"] = value_IDPMethod;

            string value_idkey = claims?.FirstOrDefault(c => c.Type == "id_key")?.Value;

            if (!string.IsNullOrEmpty(value_idkey))
                userProperties["Common.Welfare.IdentityKey"] = value_idkey;

            string value_sid = claims?.FirstOrDefault(c => c.Type == "idp_sid")?.Value;

            if (!string.IsNullOrEmpty(value_sid))
                userProperties["IpSessionId"] = value_sid;

            string value_LOA = claims?.FirstOrDefault(c => c.Type == "loa")?.Value;

            if (!string.IsNullOrEmpty(value_LOA))
                userProperties["LOA"] = value_LOA;

            string value_PersonId = claims?.FirstOrDefault(c => c.Type == "person_id")?.Value;
            string value_Subject = claims?.FirstOrDefault(c => c.Type == "sub")?.Value;

            // A person_id claim wins. Otherwise sub is used when a domain claim exists and sub
            // passes PersonIdValidator under that domain's default culture. The domain is looked
            // up only once sub and domain are both non-empty.
            if (!string.IsNullOrEmpty(value_PersonId))
                userProperties["PersonId"] = value_PersonId;
            else if (!string.IsNullOrEmpty(value_Subject) && !string.IsNullOrEmpty(value_Domain) && PRIVITIA.Welfare.Common.Validators.PersonIdValidator.IsValid(value_Subject, ConfigurationManager.GetDomain(value_Domain).DefaultCulture, true))
                userProperties["PersonId"] = value_Subject;

            string value_ip = claims?.FirstOrDefault(c => c.Type == "remote_ip_addr")?.Value;
            if (!string.IsNullOrEmpty(value_ip))
                userProperties["UserHostAddress"] = value_ip;

            string value_RuntimeContext = claims?.FirstOrDefault(c => c.Type == "rt_ctx")?.Value;
            if (!string.IsNullOrEmpty(value_RuntimeContext))
                userProperties["RuntimeContext"] = value_RuntimeContext;

            string value_Actor = claims?.FirstOrDefault(c => c.Type == "sec_act")?.Value;
            if (!string.IsNullOrEmpty(value_Actor))
                userProperties["Actor"] = value_Actor;

            string value_UserId = claims?.FirstOrDefault(c => c.Type == "tss_user_id")?.Value;
            if (!string.IsNullOrEmpty(value_UserId))
                userProperties["UserId"] = value_UserId;

            // Last fallback: for the Houston domain, matched in any case, with no PersonId set yet
            // and no tss_user_id claim, the email claim becomes the PersonId. This must run after
            // the PersonId and UserId steps above.
            if (!userProperties.ContainsKey("PersonId") && string.IsNullOrEmpty(value_UserId) && String.Equals(value_Domain, "Houston", StringComparison.OrdinalIgnoreCase))
            {
                string value_Email = claims?.FirstOrDefault(c => c.Type == "email")?.Value;
                if (!string.IsNullOrEmpty(value_Email))
                    userProperties["PersonId"] = value_Email;
            }
            #endregion

            return userProperties;
        }
    }
}

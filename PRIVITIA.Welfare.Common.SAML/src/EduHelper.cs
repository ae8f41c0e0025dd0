/*
 * Maps a person identifier to another person id by posting it to the LES API, whose base address
 * and license key come from configuration and depend on whether the environment is hosted in the
 * cloud. Failed calls and empty results are written to a SAMLAuthentication security log for the
 * given metadomain. A second helper works out a search date from a configurable day offset.
 */
using System;
using System.Net.Http;
using System.Text;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using Newtonsoft.Json;

namespace PRIVITIA.Welfare.Common.SAML
{
    internal class EduHelper
    {
        /// <summary>
        /// One static HttpClient is shared by every call instead of being created per request.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();

        /// <summary>
        /// Blocks on the HTTP call. It returns null when the status is not a success, an empty
        /// string when the service answers with an empty or null id, and otherwise the deserialized
        /// id.
        /// </summary>
        public static string GetMappedPersonId(IConfigurationReader2 configuration,  string personId, string metadomain)
        {
            var config = GetLesApiConfiguration(configuration);

            // BasePath is joined to the relative path by plain string interpolation, so it must
            // end with a slash. The license key travels in the query string.
            var uri = new Uri($"{config.BasePath}LES/Internal/Person/V1/GetPersonIdFromEmail?LicenseKey={config.LicenseKey}");
            string mappedPersonId = null;

            // The body is a JSON string value, formed by wrapping personId in double quotes.
            var content = new StringContent("\"" + personId + "\"", Encoding.UTF8, "application/json");

            var response = HttpClient.PostAsync(uri, content).GetAwaiter().GetResult();

            if (response.IsSuccessStatusCode)
            {
                mappedPersonId = response.Content.ReadAsStringAsync().Result;
                // The service answers with a JSON string, so deserializing strips the surrounding
                // quotes: a body of "abc" with its quotes becomes abc.
                mappedPersonId = JsonConvert.DeserializeObject<string>(mappedPersonId);

                if (string.IsNullOrEmpty(mappedPersonId))
                {
                    var securityLog = new SecurityLog("SAMLAuthentication", metadomain);
                    securityLog.ReportError("Got empty (or null) result when mapping " + personId);
                    return string.Empty;
                }

                // An answer equal to the input, ignoring case, is logged as more than one person
                // sharing that email, but the input is still returned as the mapped id.
                if (mappedPersonId.Equals(personId, StringComparison.InvariantCultureIgnoreCase))
                {
                    var securityLog = new SecurityLog("SAMLAuthentication", metadomain);
                    securityLog.ReportWarning("More than one person found with the email address " + personId);
                }
            }
            else
            {
                // On a non-success status the raw response body is logged as an error, and
                // mappedPersonId stays null.
                var securityLog = new SecurityLog("SAMLAuthentication", metadomain);
                var jsonResult = response.Content.ReadAsStringAsync().Result;
                securityLog.ReportError(jsonResult);
            }

            return mappedPersonId;
        }

        private class LesApiConfiguration
        {
            public Uri BasePath { get; set; }
            public string LicenseKey { get; set; }
        }

        private static LesApiConfiguration GetLesApiConfiguration(IConfigurationReader2 configuration)
        {
            if (configuration.ReadBool("Common.Environment.HostedInCloud"))
            {
                return new LesApiConfiguration {
                    LicenseKey = configuration.ReadString("Education.UnitedLink.OrganizationMaster.ExternalApi.LicenseKey"),
                    BasePath = configuration.ReadUri("Education.UnitedLink.OrganizationMaster.ExternalApi.BasePath")
                };
            }

            if (configuration.TryGetString ("Education.Integration.EduIntegrationHost.LicenseKey", out var licenseKey)) {
                return  new LesApiConfiguration {
                    LicenseKey = licenseKey,
                    BasePath = new Uri(configuration.ReadUri ("Public.Address.edu_integration_host").AbsoluteUri.Replace ("/LES/", "/"))
                };
            }

            throw new Exception ("Could not find a license key to use for LES api");
        }

        /// <summary>
        /// With no configured offset, -365 days is used, giving a local time one year before now. A
        /// positive offset gives a date in the future.
        /// </summary>
        public static DateTime GetSearchDate(IConfigurationReader2 configuration)
        {
            if (!configuration.TryGetInt("Education.UnitedLink.OrganizationMaster.Organization.IntegrationSearchDateDayOffset", out var searchDateDayOffset))
            {
                searchDateDayOffset = -365;
            }

            return DateTime.Now.AddDays(searchDateDayOffset);
        }

        // ReSharper disable once ClassNeverInstantiated.Local
        private static class UnitedLinkCustomerConstants
        {
            public static class Features
            {
                public const string UnitedLinkBigKnob = "Edu_UnitedLink";
                public const string UnitedLinkOrganizationMaster = "Edu_UnitedLink_OrganizationMaster";
                public const string UnitedLinkChildSchedule = "Edu_UnitedLink_ChildSchedule";
                public const string UnitedLinkStudyChoice = "Edu_UnitedLink_StudyChoice";
                public const string UnitedLinkContactInformation = "Edu_UnitedLink_ContactInformation";
                public const string UnitedLinkMessage = "Edu_UnitedLink_Message";
            }

            public static class MetaKeys
            {
                public const string CustomerGuid = "Common.Domain.CustomerGuid";
                public const string HostedInCloud = "Common.Environment.HostedInCloud";
            }
        }
    }
}

/*
 * Authorize guards Feature administration calls by checking the execution context attached to the
 * current service operation. It throws SecurityException unless four conditions hold: there is a
 * context; its Domain property is "Houston" or the system domain id; there is a principal; and its
 * Roles property lists FeatureAdministrator. Each rejection is logged as a warning just before the
 * throw, and success is logged as information, through SysLog instances created per call.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using System;
using System.Linq;
using System.Security;
using System.Security.Principal;

namespace PRIVITIA.Welfare.Common.Web.Services.Actions
{
    public class FeatureAuthorizeAction : IFeatureAuthorizeAction
    {
        public void Authorize()
        {
			if (!ServiceModel.CurrentOperation.HasExecutionContext)
            {
                CreateLog().ReportWarning("Request does not contain authorization information (ExecutionContext)");
                throw new SecurityException("Request does not contain authorization information (ExecutionContext)");
            }

			var executionContext = ServiceModel.CurrentOperation.ExecutionContext;
            
            // A missing key yields null, so the following IsNullOrEmpty check covers both an
            // absent and an empty Domain.
            var domainId = executionContext.Properties.ContainsKey("Domain")
                                 ? executionContext.Properties["Domain"]
                                 : null;
            if (String.IsNullOrEmpty(domainId))
            {
                CreateLog().ReportWarning("Request does not contain authorization information (DomainId)");
                throw new SecurityException("Request does not contain authorization information (DomainId)");
            }

            if (domainId != "Houston" && domainId != ConfigurationManager.SystemDomainId)
            {
                var errorString = "Domain " + domainId + " is not authorized to perform Feature administration";
                CreateLog(domainId).ReportWarning(errorString);
                throw new SecurityException(errorString);
            }

            var principal = executionContext.CurrentPrincipal;
            if (principal == null)
            {
                CreateLog(domainId).ReportWarning("Request does not contain authorization information (Principal)");
                throw new SecurityException("Request does not contain authorization information (Principal)");
            }

            if (!executionContext.Properties.ContainsKey("Roles"))
            {
                CreateLog(domainId).ReportWarning("Request does not contain authorization information (Roles)");
                throw new SecurityException("Request does not contain authorization information (Roles)");
            }

            // Roles are split on commas and compared exactly. "FeatureAdministrator,Reader"
            // passes, but "Reader, FeatureAdministrator" fails because of the leading space, and
            // so does a different letter case.
            if (!executionContext.Properties["Roles"].Split(',').Contains("FeatureAdministrator"))
            {
                var errorString = "User " + principal.Identity.Name + " is not authorized to perform Feature administration";
                CreateLog(domainId).ReportWarning(errorString);
                throw new SecurityException(errorString);
            }

            CreateLog(domainId).ReportInformation("User " + principal.Identity.Name + " authorized for Feature administration");
        }

        /// <summary>
        /// Logs under the given domain. Checks that run before a valid domain is known pass none,
        /// and the log then uses the "Houston" domain.
        /// </summary>
        private static ISysLogBase CreateLog(String domainId = null)
        {
            if (String.IsNullOrEmpty(domainId))
                domainId = "Houston";

            return new SysLog("FeatureAuthorizeAction", new GenericConfigurationDomain(domainId));
        }
    }
}

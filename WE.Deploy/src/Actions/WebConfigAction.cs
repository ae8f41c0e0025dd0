/*
 * Transforms an IIS application's web.config after unzip. Filters added with
 * PackageActionBase.AddWebConfigFilter apply when their first entry names the zip (exactly, as a
 * regular expression, or "*" for all); their text is an XDT transform (Microsoft.Web.Xdt) run on
 * web.config, after [Variable] expansion. In production mode debug compilation is switched off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Web.XmlTransform;
using PRIVITIA.Welfare.Common.Diagnostics;
using WE.Deploy.DAL;
using WE.Deploy.Entities;

namespace WE.Deploy.Actions
{
    public class WebConfigAction
    {
        private const string WebConfigName = "web.config";
        private readonly VariableAction _variableAction;
        private readonly ISysLogBase _log;

        public WebConfigAction(IEnvironmentConfigRepository environmentConfigRepository, ISysLogBase log)
        {
            _variableAction = new VariableAction(environmentConfigRepository);
            _log = log;
        }

        /// <summary>
        /// Each filter key's first element is the zip pattern, and its value is the XDT text;
        /// entries with null text are skipped. Matching transforms run in dictionary order on one
        /// in-memory document, so later ones see earlier changes. A failed transform throws before
        /// the save, leaving web.config as it was.
        /// </summary>
        public void Transform(IisAppConfig appConfig, Dictionary<string[], string> filters, bool productionMode)
        {
            var path = Path.Combine(appConfig.PhysicalPath, WebConfigName);
            if (!File.Exists(path))
            {
                return;
            }

            // PreserveWhitespace keeps the file's layout, so a saved file differs only where a
            // transform or the debug switch changed it.
            var document = new XmlTransformableDocument { PreserveWhitespace = true };
            document.Load(path);
            var changed = false;

            foreach (var filter in filters.Where(f => f.Value != null && Matches(f.Key.FirstOrDefault(), appConfig.ZipName)))
            {
                // The transform text itself is expanded first, with unknown variables kept as
                // [Name]. The false argument makes the library treat the string as XML content
                // rather than a file path.
                using (var transform = new XmlTransformation(_variableAction.Expand(filter.Value, true), false, null))
                {
                    if (!transform.Apply(document))
                    {
                        throw new DeployConfigException("Failed to apply web.config transform for " + appConfig.ZipName);
                    }
                }
                _log?.ReportDebug("Applied web.config transform " + string.Join(",", filter.Key) + " to " + appConfig.ZipName);
                changed = true;
            }

            // Only a compilation element whose debug is exactly 'true' matches; debug='True' or a
            // missing attribute is left as it is.
            if (productionMode && document.SelectSingleNode("/configuration/system.web/compilation[@debug='true']") is XmlElement compilation)
            {
                compilation.SetAttribute("debug", "false");
                changed = true;
            }

            // When no filter matched and debug was not switched, nothing is saved and the file
            // stays untouched.
            if (changed)
            {
                document.Save(path);
            }
        }

        /// <summary>
        /// A null or empty pattern never matches. Otherwise the checks run in order: "*" matches
        /// all, then an exact case-insensitive name, then an anchored case-insensitive regex. The
        /// regex form lets App.* match App.Web but not MyApp.Web. A malformed pattern or a match
        /// over one second throws, and Transform does not catch it.
        /// </summary>
        private static bool Matches(string pattern, string zipName)
        {
            if (string.IsNullOrEmpty(pattern))
            {
                return false;
            }

            return pattern == "*"
                   || pattern.Equals(zipName, StringComparison.OrdinalIgnoreCase)
                   || Regex.IsMatch(zipName ?? string.Empty, "^(" + pattern + ")$", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1));
        }
    }
}

using System;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;

namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// Provides mechanism for determining if a feature is enabled or disabled
    /// through static metadata under the key namespace, "Common.Features.*".
    /// </summary>
    /// <example>
    /// // Determining if help is enabled
    /// FeatureControl.HasFeature("help");
    /// </example>
    /// <example>
    /// // Determining if help is missing
    /// FeatureControl.MissingFeature("help");
    /// </example>
    public class FeatureControl
    {
        /// <summary>
        /// Returns true if the specified feature is enabled otherwise false.  
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="fid">Feature Id</param>
        /// <returns></returns>
        public static bool HasFeature(ConfigurationDomain domain, string fid)
        {
            return HasFeature(domain.DomainId, fid);
        }

        /// <summary>
        /// Returns true if the specified feature is enabled otherwise false.  
        /// </summary>
        public static bool HasFeature(string domain, string fid)
        {
            return HasFeature(ConfigurationManager.GetReader(domain), domain, fid);
        }

        /// <summary>
        /// Returns true if the specified feature is enabled in the values of the given reader, otherwise false.
        /// </summary>
        public static bool HasFeature(IConfigurationReader2 cr, string domain, string fid)
        {
            string featureLink;

            // Check If Feature Control Is A Link
            if (cr.TryGetString("Common.Features.Link." + fid, out featureLink))
            {
                return HasFeature(cr, domain, featureLink);
            }

            string plugin;

            // Check if Feature Control Has A Plugin
            if (cr.TryGetString("Common.Features.Plugin." + fid, out plugin))
            {
                return HasFeature(domain, fid, plugin);
            }

            bool hasFeature;
            if (cr.TryGetBool("Common.Features." + fid, out hasFeature))
            {
                return hasFeature;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the specified feature is missing otherwise false.  This is equivalent
        /// to "not HasFeature()."
        /// </summary>
        public static bool MissingFeature(ConfigurationDomain domain, string fid)
        {
            return MissingFeature(domain.DomainId, fid);
        }

        /// <summary>
        /// Returns true if the specified feature is missing otherwise false.  This is equivalent
        /// to "not HasFeature()."
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="fid"></param>
        /// <returns></returns>
        public static bool MissingFeature(string domain, string fid)
        {
            return HasFeature(domain, fid) == false;
        }

        /// <summary>
        /// Returns true if the specified feature is missing in the values of the given reader, otherwise false.
        /// </summary>
        public static bool MissingFeature(IConfigurationReader2 reader, string domain, string fid)
        {
            return HasFeature(reader, domain, fid) == false;
        }

        #region Delegated Control
        private static bool HasFeature(string domain, string fid, string plugin)
        {
            try
            {
                IFeatureControl ifc = Factory<IFeatureControl>.Create(new Uri(plugin));
                return ifc.HasFeature(domain, fid);
            }
            catch (Exception e)
            {
                if (domain == null)
                    domain = "<null>";

                if (fid == null)
                    fid = "<null>";

                if (plugin == null)
                    plugin = "<null>";

                SysLog log = new SysLog("Feature Control", domain);

                log.AddInformation("Feature Id", fid);
                log.AddInformation("Plugin", plugin);
                log.ReportError("Has feature using plugin failed.", e);
                return false;
            }
        }
        #endregion
    }
}

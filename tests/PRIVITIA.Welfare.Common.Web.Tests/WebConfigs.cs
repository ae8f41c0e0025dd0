/*
 * Builds the Web.config text for a test site: MetaServiceUri points at meta.xml in the site
 * folder, the given appSettings follow, each module is registered from the
 * PRIVITIA.Welfare.Common.Web assembly, and *.echo maps to EchoHandler.
 */
namespace PRIVITIA.Welfare.Common.Web.Tests
{
    /// <summary>
    /// Web.config of a test site: the given appSettings and modules, and EchoHandler for *.echo
    /// </summary>
    internal static class WebConfigs
    {
        public static string Create(string appSettings, params string[] modules)
        {
            string adds = "";
            foreach (string module in modules)
                adds += "<add name=\"" + module.Substring(module.LastIndexOf('.') + 1) + "\" type=\"" + module + ", PRIVITIA.Welfare.Common.Web\"/>";
            return "<?xml version=\"1.0\"?><configuration><appSettings>" +
                "<add key=\"MetaServiceUri\" value=\"file://{folder}/meta.xml\"/>" + appSettings + "</appSettings>" +
                "<system.web><customErrors mode=\"Off\"/><httpModules>" + adds + "</httpModules>" +
                "<httpHandlers><add verb=\"*\" path=\"*.echo\" type=\"PRIVITIA.Welfare.Common.Web.Tests.EchoHandler, PRIVITIA.Welfare.Common.Web.Tests\"/></httpHandlers>" +
                "</system.web></configuration>";
        }
    }
}

/*
 * Reads an embedded manifest resource into one string, loading the named assembly first; the
 * one-argument overload uses the assembly this code is compiled into.
 */
using System.IO;
using System.Reflection;

namespace PRIVITIA.Welfare.Common.Resources
{
    public class ResourceHandler
    {
        public static string ReadResourceAsString(string resourceName)
        {
            return ReadResourceAsString(resourceName, Assembly.GetExecutingAssembly().GetName().Name);
        }
        public static string ReadResourceAsString(string resourceName, string assemblyName)
        {
            string result = string.Empty;
            Assembly assembly = Assembly.Load(assemblyName);
            // The name must match the manifest resource name exactly, because
            // GetManifestResourceStream is case-sensitive.
            using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(resourceName)))
            {
                result = reader.ReadToEnd();
                reader.Close();
            }
            return result;
        }
    }
}

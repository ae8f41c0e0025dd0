/*
 * Writes an embedded manifest resource from an assembly into an HTTP response as text, with the
 * given content type, and then ends the response. One pair of overloads takes HttpResponse and the
 * other takes IHttpResponse. In each pair, the shorter overload defaults to the assembly that
 * contains this class.
 */
using System.Web;
using System.Reflection;
using System.IO;


namespace PRIVITIA.Welfare.Common.Web.Resources
{
    public class ResourceHandler
    {
        public static void WriteResource(HttpResponse response, string resourceType, string resourceName)
        {
            // The executing assembly is the one containing ResourceHandler, not the caller's
            // assembly.
            WriteResource(response, resourceType, Assembly.GetExecutingAssembly().GetName().Name, resourceName);
        }

        public static void WriteResource(HttpResponse response, string resourceType, string assemblyName, string resourceName)
        {
            // Clearing first drops any output already buffered, so only the resource is sent.
            response.Clear();
            response.ContentType = resourceType;

            // resourceName must be the full manifest name. A missing resource makes
            // GetManifestResourceStream return null, and the StreamReader constructor then throws
            // ArgumentNullException.
            Assembly assembly = Assembly.Load(assemblyName);
            StreamReader sr = new StreamReader(assembly.GetManifestResourceStream(resourceName));
            response.Write(sr.ReadToEnd());
            sr.Close();
            response.Flush();
            // HttpResponse.End stops the request, so code after a call to this method does not
            // run.
            response.End();
        }

        public static void WriteResource(IHttpResponse response, string resourceType, string resourceName)
        {
            WriteResource(response, resourceType, Assembly.GetExecutingAssembly().GetName().Name, resourceName);
        }

        public static void WriteResource(IHttpResponse response, string resourceType, string assemblyName, string resourceName)
        {
            // This performs the same steps as the HttpResponse overload, through the IHttpResponse
            // type.
            response.Clear();
            response.ContentType = resourceType;

            Assembly assembly = Assembly.Load(assemblyName);
            StreamReader sr = new StreamReader(assembly.GetManifestResourceStream(resourceName));
            response.Write(sr.ReadToEnd());
            sr.Close();
            response.Flush();
            response.End();
        }
    }
}

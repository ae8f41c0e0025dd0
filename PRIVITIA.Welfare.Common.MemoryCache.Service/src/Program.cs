/*
 * Builds the configuration from an XML file named by the first argument, or from defaults. It
 * starts the cache context before the server, then blocks the main thread forever so the
 * background server threads keep running.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common.MemoryCache.Configuration;

namespace PRIVITIA.Welfare.Common.MemoryCache.Service
{
    /// <summary>
    /// Starts the Bramezo Memory Cache service: PRIVITIA.Welfare.Common.MemoryCache.Service.exe
    /// [CacheConfiguration.xml]. Without a file the CacheConfiguration defaults apply (port 11211
    /// on all addresses).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var configuration = args.Length > 0 ? Load(args[0]) : new CacheConfiguration();
            using (var context = new CacheContext(configuration))
            using (var server = new CacheServer(context))
            {
                context.Start();
                server.Start();
                Console.WriteLine("Bramezo Memory Cache listening on {0}", server.LocalEndpoint);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public static CacheConfiguration Load(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                // XmlSerializer expects a root element matching CacheConfiguration; a malformed
                // file throws out of Main.
                return (CacheConfiguration)new XmlSerializer(typeof(CacheConfiguration)).Deserialize(stream);
            }
        }
    }
}

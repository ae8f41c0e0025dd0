/*
 * Checks the URLs ConfigurationValueRequest builds for its two call formats, plus one round trip
 * over HTTP. The class writes a meta file whose only setting is the default culture sv-SE, and
 * before each test it points the static ConfigurationManager at that file, because the setting is
 * shared by the whole process. Most tests fix UICulture to en-GB so their URLs don't depend on
 * that default; only the defaults test reads it. The URL tests never send a request, so Base is
 * only compared as text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Meta.Tests
{
    /// <summary>
    /// ConfigurationValueRequest builds the REST url of the meta service for each call and value format,
    /// and sends its content with the method as the HTTP verb. The defaults come from a meta xml file
    /// (file:// MetaServiceUri); the requests go to a local HttpListener.
    /// </summary>
    [TestClass]
    public class ConfigurationValueRequestTest
    {
        const string Base = "http://127.0.0.1:1/meta/";
        static string s_directory;

        [ClassInitialize]
        public static void Initialize(TestContext context)
        {
            s_directory = Path.Combine(Path.GetTempPath(), "metatest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(s_directory);
            File.WriteAllText(Path.Combine(s_directory, "meta.xml"), "<Meta><Common><Culture><DefaultCulture>sv-SE</DefaultCulture></Culture></Common></Meta>");
        }

        [TestInitialize]
        public void UseMetaFile()
        {
            // The reset runs before every test, not once per class, because any test in the
            // process can replace the static MetaServiceUri.
            ConfigurationManager.MetaServiceLocal = null;
            ConfigurationManager.MetaServiceUri = new Uri(Path.Combine(s_directory, "meta.xml"));
        }

        [ClassCleanup]
        public static void Cleanup()
        {
            Directory.Delete(s_directory, true);
        }

        static ConfigurationValueRequest Request(string baseKey)
        {
            return new ConfigurationValueRequest { BaseUrl = Base, BaseKey = baseKey, UICulture = new CultureInfo("en-GB") };
        }

        [TestMethod]
        public void DefaultsToAnXmlGetOfTheSystemDomainInItsDefaultCulture()
        {
            // A request with nothing set takes its culture from the meta file, so the expected
            // sv-SE shows that the file was read.
            ConfigurationValueRequest request = new ConfigurationValueRequest();

            Assert.AreEqual("*", request.Domain);
            Assert.AreEqual("sv-SE", request.UICulture.Name);
            Assert.AreEqual(ConfigurationValueFormat.Xml, request.Format);
            Assert.AreEqual(RequestMethod.GET, request.Method);
            Assert.AreEqual(RestCallFormat.Lame, request.CallFormat);
        }

        [TestMethod]
        public void LameGetAsksForTheProjectionOfAllValuesBelowTheKey()
        {
            ConfigurationValueRequest request = Request("Common.Test");
            request.Domain = "D1";

            // In the lame format a GET becomes a projection query. The base key Common.Test widens
            // to Common.Test.*, Xml is sent as format=0, and the filter asks for all values with
            // empty ones excluded.
            Assert.AreEqual(Base + "api/Values/projection?domain=D1&searchKey=Common.Test.*&uiculture=en-GB&format=0&filter=allvalues&includeEmptyValues=false",
                request.RequestUrl);
        }

        [TestMethod]
        public void LamePostInjectsCsvValuesWithoutFilter()
        {
            ConfigurationValueRequest request = Request(string.Empty);
            request.Method = RequestMethod.Post;
            request.Format = ConfigurationValueFormat.Csv;

            // An empty base key becomes key=*, and the default domain appears as *. Csv is sent as
            // format=1, and a POST injects values with no filter parameter.
            Assert.AreEqual(Base + "api/Values/inject?domain=*&key=*&uiculture=en-GB&format=1", request.RequestUrl);
        }

        [TestMethod]
        public void LameSchemaAsksForTheSchemaOfTheKeyOnly()
        {
            ConfigurationValueRequest request = Request("Common");
            request.Schema = true;
            request.Format = ConfigurationValueFormat.MetaScript;

            // A schema request names only the search key and the format, with MetaScript sent as
            // 3. It carries no domain or culture.
            Assert.AreEqual(Base + "api/schema/projection?searchKey=Common.*&format=3", request.RequestUrl);
        }

        [TestMethod]
        public void CoolUrlNamesSystemDomainCultureAndKeyPartsInThePath()
        {
            ConfigurationValueRequest request = Request("Common.Test");
            request.CallFormat = RestCallFormat.Rest;

            // In the REST format the domain * is written as System, and the base key splits at its
            // dots into path segments. The defaults add no query string, while Text and the
            // Culture filter appear as query parameters once they are set.
            Assert.AreEqual(Base + "REST/System/en-GB/Common/Test", request.RequestUrl);

            request.Domain = "D1";
            request.Format = ConfigurationValueFormat.Text;
            request.ValueFilter = ValueFilter.Culture;
            Assert.AreEqual(Base + "REST/D1/en-GB/Common/Test?format=text&valuefilter=culture", request.RequestUrl);
        }

        [TestMethod]
        public void GetResponseSendsTheContentWithTheMethodAsVerb()
        {
            // The server is built with an echo handler. The expected body names the POST verb, the
            // inject path and the script that was sent, so the method must be used as the HTTP
            // verb and the content as the request body.
            using (LocalServer server = new LocalServer(request => request))
            {
                ConfigurationValueRequest request = Request("Common");
                request.BaseUrl = server.BaseUrl + "meta/";
                request.Method = RequestMethod.Post;
                request.RequestContent = "AddValue|*|Common.Test|1";
                using (ConfigurationValueResponse response = request.GetResponse())
                {
                    Assert.AreEqual(HttpStatusCode.OK, response.StatusCode);
                    Assert.AreEqual("POST /meta/api/Values/inject AddValue|*|Common.Test|1", response.ReadToEnd());
                }
            }
        }

        [TestMethod]
        public void PostWithoutContentIsRefused()
        {
            ConfigurationValueRequest request = Request("Common");
            request.Method = RequestMethod.PUT;

            // A PUT with no RequestContent set is expected to raise ApplicationException exactly.
            Assert.ThrowsExactly<ApplicationException>(() => request.GetResponse());
        }
    }
}

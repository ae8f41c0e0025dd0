/*
 * Runs the cache server inside the test process on a loopback port and drives it through a stack
 * of clients: CacheWrap over MemoryCacheCacheWrap over TextClientSimple over TcpConnectionManager.
 * StartServer must run first, because it fills the static configuration, context, server and
 * mocked configuration manager that every helper reads. StopServer disposes the server before its
 * context. All tests share the one server, so each one uses a fresh GUID key to stay clear of
 * other tests' data. The eviction test builds its own context with no server, and the last test
 * hosts a separate ASP.NET application domain that must find the server through its own files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Hosting;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.MemoryCache.Client;
using PRIVITIA.Welfare.Common.MemoryCache.Command;
using PRIVITIA.Welfare.Common.MemoryCache.Configuration;
using PRIVITIA.Welfare.Common.MemoryCache.Service;

namespace PRIVITIA.Welfare.Common.MemoryCache.Tests
{
    /// <summary>
    /// CacheWrap over MemoryCacheCacheWrap and TextClientSimple against the cache service started
    /// in-process on 127.0.0.1.
    /// </summary>
    [TestClass]
    public class CacheServerTests
    {
        private static CacheConfiguration _configuration;
        private static CacheContext _context;
        private static CacheServer _server;
        /// <summary>
        /// The mocked manager supplies only an application key, a system domain whose id is
        /// "system", and an empty reader for any name. Its other members return Moq's defaults.
        /// </summary>
        private static Mock<IConfigurationManager> _configurationManager;

        [ClassInitialize]
        public static void StartServer(TestContext testContext)
        {
            _configuration = NewConfiguration(FreePort());
            _context = new CacheContext(_configuration);
            _server = new CacheServer(_context);
            _server.Start();

            var systemDomain = new Mock<IConfigurationDomain>();
            systemDomain.Setup(d => d.DomainId).Returns("system");
            _configurationManager = new Mock<IConfigurationManager>();
            _configurationManager.Setup(m => m.ApplicationKey).Returns("tests");
            _configurationManager.Setup(m => m.SystemDomain).Returns(systemDomain.Object);
            _configurationManager.Setup(m => m.GetReader(It.IsAny<string>())).Returns(new Mock<IConfigurationReader2>().Object);
        }

        [ClassCleanup]
        public static void StopServer()
        {
            _server.Dispose();
            _context.Dispose();
        }

        private static CacheConfiguration NewConfiguration(int port)
        {
            var configuration = new CacheConfiguration { Listen = "127.0.0.1", Port = port, ClientRetryIntervalS = 1 };
            configuration.Networks.Add(new NetworkSegment { Name = "Unknown", Hosts = { "127.0.0.1" } });
            return configuration;
        }

        private static int FreePort()
        {
            // Port 0 lets the OS choose an unused port. The listener is stopped so the port is
            // free again, either for the server to bind or, in the closed-port diagnose test, left
            // with nothing bound to it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static TextClientSimple NewClient()
        {
            var connections = new TcpConnectionManager(_configuration, new List<string> { "127.0.0.1" }, false, _configurationManager.Object);
            return new TextClientSimple(_configuration, connections);
        }

        private static CacheWrap NewCacheWrap(string domainId = "domain1")
        {
            // Each call builds a new stack and a new connection manager. The domain id is the only
            // thing that differs between wraps.
            var memoryCache = new MemoryCacheCacheWrap(NewClient(), _configurationManager.Object);
            return new CacheWrap(memoryCache, domainId, false, _configurationManager.Object);
        }

        private static string NewKey()
        {
            // Format "N" gives 32 hex digits with no hyphens or spaces, so the key is legal and
            // unique across all tests that share the server.
            return "key" + Guid.NewGuid().ToString("N");
        }

        [TestMethod]
        public void SetThenGetReturnsTheValue()
        {
            var cache = NewCacheWrap();
            var key = NewKey();

            cache.Set(key, new List<string> { "a", "b" }, TimeSpan.FromMinutes(1));

            CollectionAssert.AreEqual(new List<string> { "a", "b" }, (List<string>)cache.Get(key));
            // A key that was never written is expected to read back as null rather than throw.
            Assert.IsNull(cache.Get(NewKey()));
        }

        [TestMethod]
        public void AddOnAnExistingKeyFailsAndKeepsTheValue()
        {
            var cache = NewCacheWrap();
            var key = NewKey();

            Assert.IsTrue(cache.Add(key, "first", TimeSpan.FromMinutes(1)));
            // Add stores only when the key is absent. The second call returns false, and the first
            // value survives.
            Assert.IsFalse(cache.Add(key, "second", TimeSpan.FromMinutes(1)));
            Assert.AreEqual("first", cache.Get(key));
        }

        [TestMethod]
        public void CasWithAStaleTokenFails()
        {
            var cache = NewCacheWrap();
            var key = NewKey();
            cache.Set(key, "v1", TimeSpan.FromMinutes(1));

            object staleToken;
            // Get with an out parameter also returns a check-and-set token. Storing v2 makes that
            // token stale, so the Set of v3 with it must fail and leave v2 in place. A token read
            // after v2 then succeeds.
            Assert.AreEqual("v1", cache.Get(key, out staleToken));
            cache.Set(key, "v2", TimeSpan.FromMinutes(1));

            Assert.IsFalse(cache.Set(key, "v3", TimeSpan.FromMinutes(1), staleToken));
            Assert.AreEqual("v2", cache.Get(key));

            object token;
            cache.Get(key, out token);
            Assert.IsTrue(cache.Set(key, "v4", TimeSpan.FromMinutes(1), token));
            Assert.AreEqual("v4", cache.Get(key));
        }

        [TestMethod]
        public void PopReturnsTheValueAndRemovesIt()
        {
            var cache = NewCacheWrap();
            var key = NewKey();
            cache.Set(key, 42, TimeSpan.FromMinutes(1));

            Assert.AreEqual(42, cache.Pop(key));
            // The first Pop returns the boxed 42 and deletes the key, so both the second Pop and
            // the Get find nothing.
            Assert.IsNull(cache.Pop(key));
            Assert.IsNull(cache.Get(key));
        }

        [TestMethod]
        public void DeleteRemovesTheValue()
        {
            var cache = NewCacheWrap();
            var key = NewKey();
            cache.Set(key, "v", TimeSpan.FromMinutes(1));

            cache.Delete(key);

            Assert.IsNull(cache.Get(key));
        }

        [TestMethod]
        public void ValueExpiresAfterItsSlidingExpiration()
        {
            var cache = NewCacheWrap();
            var key = NewKey();
            cache.Set(key, "v", TimeSpan.FromSeconds(1));
            Assert.AreEqual("v", cache.Get(key));

            // 2100 ms is more than twice the one-second expiration, so the item lapses even if the
            // Get above renewed it.
            Thread.Sleep(2100);

            Assert.IsNull(cache.Get(key));
        }

        [TestMethod]
        public void SetManyStoresEveryValue()
        {
            var cache = NewCacheWrap();
            var key1 = NewKey();
            var key2 = NewKey();

            cache.Set(new[] { new KeyValuePair<string, object>(key1, "one"), new KeyValuePair<string, object>(key2, "two") }, TimeSpan.FromMinutes(1));

            Assert.AreEqual("one", cache.Get(key1));
            Assert.AreEqual("two", cache.Get(key2));
        }

        [TestMethod]
        public void SameKeyInTwoDomainsIsKeptApart()
        {
            var key = NewKey();
            // Separate wrap instances do the writing and the reading, so the two values can be
            // kept apart only by the domain id.
            NewCacheWrap("domain1").Set(key, "one", TimeSpan.FromMinutes(1));
            NewCacheWrap("domain2").Set(key, "two", TimeSpan.FromMinutes(1));

            Assert.AreEqual("one", NewCacheWrap("domain1").Get(key));
            Assert.AreEqual("two", NewCacheWrap("domain2").Get(key));
        }

        [TestMethod]
        public void KeyWithSpacesIsRefused()
        {
            // ThrowsExactly requires the base Exception type itself. A subclass such as
            // ArgumentException would fail this test.
            Assert.ThrowsExactly<Exception>(() => NewCacheWrap().Set("a key", "v", TimeSpan.FromMinutes(1)));
        }

        [TestMethod]
        public void IncrementAndDecrementWorkOnStoredNumbers()
        {
            using (var client = NewClient())
            {
                var key = NewKey();
                // Incrementing a missing key is expected to return 0. After SetNumber stores 10,
                // 10 + 3 gives 13 and 13 - 4 gives 9, which GetNumber confirms.
                Assert.AreEqual(0UL, client.Increment(key, 1));

                client.SetNumber(key, 10);

                Assert.AreEqual(13UL, client.Increment(key, 3));
                Assert.AreEqual(9UL, client.Decrement(key, 4));
                Assert.AreEqual(9UL, client.GetNumber(key));
            }
        }

        [TestMethod]
        public void DecrementBelowZeroStopsAtZero()
        {
            using (var client = NewClient())
            {
                var key = NewKey();
                // As with the in-memory client, the server is expected to clamp 3 - 5 to 0 instead
                // of wrapping the unsigned value.
                client.SetNumber(key, 3);

                Assert.AreEqual(0UL, client.Decrement(key, 5));
                Assert.AreEqual(0UL, client.GetNumber(key));
            }
        }

        [TestMethod]
        public void AppendAndPrependExtendTheStoredValue()
        {
            using (var client = NewClient())
            {
                var key = NewKey();
                // The value "b" becomes "bc" after the Append and "abc" after the Prepend. Both
                // commands must answer with the stored status.
                client.Set(key, Encoding.ASCII.GetBytes("b"));

                Assert.AreEqual(Constants.StatusStored, client.ExecuteCommand(new AppendCommand(null) { Key = key, Data = Encoding.ASCII.GetBytes("c") }, key).Status);
                Assert.AreEqual(Constants.StatusStored, client.ExecuteCommand(new PrependCommand(null) { Key = key, Data = Encoding.ASCII.GetBytes("a") }, key).Status);
                Assert.AreEqual("abc", Encoding.ASCII.GetString(client.Get(key)));
            }
        }

        [TestMethod]
        public void GetAllKeysListsTheKeysAndKeepsTheConnectionInStep()
        {
            using (var client = NewClient())
            {
                var key = NewKey();
                client.Set(key, new byte[3]);

                // The key listing is a multi-line reply. Reading back the 3-byte value on the same
                // client afterwards shows the listing was read to its end and left no lines behind
                // to be taken as the next reply.
                Assert.IsTrue(client.ExecuteCommand(new BramezoGetAllKeysCommand(null)).Dataset.ContainsKey(key));
                Assert.AreEqual(3, client.Get(key).Length);
            }
        }

        [TestMethod]
        public void LeastRecentlyUsedItemIsEvictedWhenTheCacheIsFull()
        {
            // Port 0 is never bound here, because the context is used directly without a server.
            var configuration = NewConfiguration(0);
            configuration.MaxSizeBytes = 10;
            using (var context = new CacheContext(configuration))
            {
                // With a 10-byte limit, two 4-byte values fit in 8 bytes. Reading a makes b the
                // least recently used, so adding c, which brings the total to 12 bytes, evicts b
                // alone and counts one eviction.
                context.SetKey("a", new byte[4], 0, 0);
                context.SetKey("b", new byte[4], 0, 0);
                context.GetKey("a");

                context.SetKey("c", new byte[4], 0, 0);

                Assert.IsTrue(context.ContainsKey("a"));
                Assert.IsFalse(context.ContainsKey("b"));
                Assert.AreEqual(1L, context.Statistics.Evicted);
            }
        }

        [TestMethod]
        public void DiagnoseReportsTheLiveHostAsWorking()
        {
            var log = new List<string>();
            // log.Add collects every diagnose message. Joined together, the messages become the
            // assertion's failure text, and one of them is expected to be Diagnose OK.
            var diagnose = new TextClientServiceDiagnose(log.Add, _configuration, new Mock<IEnvironmentInfo>().Object);

            Assert.IsTrue(diagnose.PerformDiagnostics(), string.Join("\n", log));
            CollectionAssert.Contains(log, "Diagnose OK");
        }

        [TestMethod]
        public void DiagnoseReportsAClosedPortAsFailing()
        {
            var log = new List<string>();
            // A freshly freed port with no server behind it is expected to make the diagnostics
            // fail.
            var diagnose = new TextClientServiceDiagnose(log.Add, NewConfiguration(FreePort()), new Mock<IEnvironmentInfo>().Object);

            Assert.IsFalse(diagnose.PerformDiagnostics(), string.Join("\n", log));
            CollectionAssert.Contains(log, "Diagnose FAILED");
        }

        [TestMethod]
        public void AMemoryCacheWrapAsTheFirstUseOfConfigurationReadsItsConfiguration()
        {
            // a fresh ASP.NET application (its AppDomain reads MetaServiceUri from its Web.config, as under IIS)
            string folder = Path.Combine(Path.GetTempPath(), "cachesite-" + Guid.NewGuid().ToString("N"));
            // The new application gets a bin folder holding every DLL from the test directory, so
            // FirstUse and the cache library can load in its domain.
            Directory.CreateDirectory(Path.Combine(folder, "bin"));
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(dll, Path.Combine(folder, "bin", Path.GetFileName(dll)));
            string meta = Path.Combine(folder, "meta.xml");
            // The meta file gives only the server's port and the network segment, and Web.config
            // points MetaServiceUri at that file as a file URI. The CacheWrap in the new domain
            // gets no mocked manager, so it has to reach the server through these files.
            File.WriteAllText(meta, "<Meta><Common><Services><MemoryCache><Port>" + _configuration.Port + "</Port><Networks><Network>" +
                "<Name>Unknown</Name><Hosts><Host>127.0.0.1</Host></Hosts></Network></Networks></MemoryCache></Services></Common></Meta>");
            File.WriteAllText(Path.Combine(folder, "Web.config"),
                "<configuration><appSettings><add key=\"MetaServiceUri\" value=\"" + new Uri(meta) + "\"/></appSettings></configuration>");
            try
            {
                // CreateApplicationHost starts an ASP.NET application domain rooted in the folder
                // and returns a proxy to a FirstUse created there. SetAndGet therefore runs inside
                // that domain.
                var application = (FirstUse)ApplicationHost.CreateApplicationHost(typeof(FirstUse), "/", folder);

                CollectionAssert.AreEqual(new[] { "MemoryCache", "value" }, application.SetAndGet());
            }
            finally
            {
                // An IOException during deletion is swallowed, so cleanup cannot replace the
                // test's own result.
                try { Directory.Delete(folder, true); } catch (IOException) { }
            }
        }

        /// <summary>
        /// Deriving from MarshalByRefObject lets the host return a proxy, so calls cross into the
        /// application domain instead of the object being copied out of it.
        /// </summary>
        public class FirstUse : MarshalByRefObject
        {
            public string[] SetAndGet()
            {
                // This constructor gets no configuration manager. The expected result shows it
                // working as a MemoryCache wrap and storing and reading the value through the
                // server.
                var cache = new CacheWrap("cust1", false, CacheWrapType.MemoryCache);
                cache.Set("key", "value", TimeSpan.FromMinutes(1));
                return new[] { cache.Type.ToString(), (string)cache.Get("key") };
            }
        }
    }
}

using System;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.Common.Tests
{
    /// <summary>
    /// HttpCacheWrap over System.Web's cache (HttpRuntime.Cache, no request needed).
    /// </summary>
    [TestClass]
    public class HttpCacheWrapTest
    {
        private readonly HttpCacheWrap _cache = new HttpCacheWrap();

        private static string NewKey() => "HttpCacheWrapTest." + Guid.NewGuid().ToString("N");

        [TestMethod]
        public void SetGetAddPopDelete()
        {
            string key = NewKey();
            Assert.IsNull(_cache.Get(key));
            Assert.IsTrue(_cache.Add(key, "a", _cache.DefaultExpiration));
            Assert.IsFalse(_cache.Add(key, "b", _cache.DefaultExpiration));
            Assert.AreEqual("a", _cache.Get(key));

            _cache.Set(key, "c", _cache.DefaultExpiration);
            Assert.AreEqual("c", _cache.Pop(key));
            Assert.IsNull(_cache.Get(key));

            _cache.Set(key, "d", TimeSpan.FromMinutes(1));
            _cache.Delete(key);
            Assert.IsNull(_cache.Get(key));
        }

        [TestMethod]
        public void SetWithTokenSucceedsOnlyWithTheTokenRead()
        {
            string key = NewKey();
            _cache.Set(key, 1, TimeSpan.FromMinutes(1));
            _cache.Get(key, out object token);
            _cache.Get(key, out object sameToken);
            Assert.AreEqual(token, sameToken);

            Assert.IsTrue(_cache.Set(key, 2, TimeSpan.FromMinutes(1), token));
            Assert.AreEqual(2, _cache.Get(key));
            // a plain Set replaced the entry, so the token read before no longer matches
            Assert.IsFalse(_cache.Set(key, 3, TimeSpan.FromMinutes(1), token));
            Assert.IsFalse(_cache.Set(NewKey(), 3, TimeSpan.FromMinutes(1), token));
        }

        [TestMethod]
        public void EntryExpiresAfterItsSlidingExpiration()
        {
            // Mono's cache stops expiring entries on time once entries have been replaced in it,
            // so the entry is set and read back in a new application domain with a fresh cache.
            AppDomain domain = AppDomain.CreateDomain("HttpCacheWrapTest", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(SetWaitAndGet);
                Assert.AreEqual("set", domain.GetData("before"));
                Assert.IsNull(domain.GetData("after"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void SetWaitAndGet()
        {
            var cache = new HttpCacheWrap();
            cache.Set("key", "set", TimeSpan.FromMilliseconds(300));
            AppDomain.CurrentDomain.SetData("before", cache.Get("key"));
            Thread.Sleep(1200);
            AppDomain.CurrentDomain.SetData("after", cache.Get("key"));
        }
    }
}

using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Threading;

namespace PRIVITIA.Welfare.Common.Tests
{
    [TestClass]
    public class ConnectionPoolTest
    {
        private class Identity : IConnectionIdentity
        {
            public string Id { get; set; }
        }

        [TestMethod]
        public void ReusesReleasedConnectionsPerIdentityAndLimitsConcurrency()
        {
            int created = 0;
            using (var pool = new ConnectionPool<string, Identity>(id => id.Id + (++created), 1, TimeSpan.FromMinutes(1), TimeSpan.Zero))
            {
                var a = new Identity { Id = "a" };
                string first;
                using (var handle = pool.Acquire(a))
                {
                    first = handle.Connection;
                    var ex = Assert.ThrowsExactly<CommonException>(() => pool.Acquire(a, TimeSpan.FromMilliseconds(50)));
                    Assert.AreEqual(310, ex.ErrorId);
                }
                using (var handle = pool.Acquire(a))
                    Assert.AreEqual(first, handle.Connection);
                using (var handle = pool.Acquire(new Identity { Id = "b" }))
                    Assert.AreEqual("b2", handle.Connection);

                Assert.AreEqual(1, pool.Statistics.TotalReusedConnectionCount);
                Assert.AreEqual(2, pool.Statistics.CurrentIdleConnectionCount);
                Assert.AreEqual(2, pool.Cleanup(TimeSpan.Zero));
                Assert.IsTrue(pool.IsEmpty);
            }
        }

        [TestMethod]
        public void DeadConnectionIsDiscarded()
        {
            var discarded = new System.Collections.Generic.List<object>();
            using (var pool = new ConnectionPool<object>(() => new object(),
                new ConnectionPoolOptions<object>(discarded.Add, 2, TimeSpan.FromMinutes(1), TimeSpan.Zero)))
            {
                var handle = pool.Acquire();
                handle.IsDead = true;
                handle.Dispose();
                CollectionAssert.AreEqual(new[] { handle.Connection }, discarded);
                Assert.IsFalse(pool.Release(handle));
            }
        }
    }
}

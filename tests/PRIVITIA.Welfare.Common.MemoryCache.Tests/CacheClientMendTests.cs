/*
 * Checks parts of the cache library that run without a server: the in-memory client's object and
 * number storage, a TCP connection to a port where nothing listens, the text command parser, and
 * the result reader on an empty stream. Each test builds its own objects, so the tests share no
 * state and can run in any order.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.MemoryCache.Client;
using PRIVITIA.Welfare.Common.MemoryCache.Command;
using PRIVITIA.Welfare.Common.MemoryCache.Configuration;
using PRIVITIA.Welfare.Common.MemoryCache.Protocol;

namespace PRIVITIA.Welfare.Common.MemoryCache.Tests
{
    /// <summary>
    /// The in-memory client, the command parser and the result reader, without a server.
    /// </summary>
    [TestClass]
    public class CacheClientMendTests
    {
        [TestMethod]
        public void PopObjectWithoutSerializationReturnsTheStoredObject()
        {
            // AreSame compares references. With the false argument, the client is expected to hand
            // back the very instance it stored, and PopObject is expected to remove the key as
            // well.
            var client = new MemoryClientSimple(false);
            var stored = new object();
            client.SetObject("key", stored);

            Assert.AreSame(stored, client.PopObject("key"));
            Assert.IsNull(client.GetObject("key"));
        }

        [TestMethod]
        public void InMemoryDecrementBelowZeroStopsAtZero()
        {
            var client = new MemoryClientSimple();
            client.SetNumber("key", 3);

            // The unsigned decrement is expected to clamp rather than wrap: 3 minus 5 gives 0, not
            // a huge ulong, and the stored number also becomes 0.
            Assert.AreEqual(0UL, client.Decrement("key", 5));
            Assert.AreEqual(0UL, client.GetNumber("key"));
        }

        [TestMethod]
        public void FailedConnectWaitsForTheRetryInterval()
        {
            // Binding port 0 makes the OS pick an unused port. Stopping the listener at once
            // leaves nothing listening on that port, so Connect has to fail.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var connection = new TcpConnection(0, "127.0.0.1", port, TimeSpan.FromMinutes(1));

            Assert.IsFalse(connection.Connect());
            Assert.IsFalse(connection.IsAvailable);
        }

        [TestMethod]
        public void CrawlCommandTakesTheClassIdsAfterTheSubcommand()
        {
            var command = (LruCrawlerCrawlCommand)TextCommandParser.Parse(null, "lru_crawler crawl all");

            CollectionAssert.AreEqual(new[] { "all" }, command.ClassIds);
            Assert.AreEqual(Constants.StatusOk, command.Execute().Status);
        }

        [TestMethod]
        public void GetAllKeysReplyCutOffBeforeItsFirstLineIsEmpty()
        {
            // An empty stream stands for a reply cut off before its first line. The reader is
            // expected to return an empty dataset instead of throwing.
            var result = new TextResultReader(new CacheConfiguration()).ReadGetAllKeysResult(new MemoryStream());

            Assert.AreEqual(0, result.Dataset.Count);
        }
    }
}

/*
 * Tests CachedTssDbOps, which wraps an ITssDbOps and remembers reads by their arguments until a
 * write, delete, clone or rename touches the same item. Each test wraps a Moq mock, then either
 * counts calls on it or changes what it returns; a read that still gives the old value came from
 * the cache, and a new value shows the cached entry was dropped.
 */
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Velletec.TSS.Client.Abstractions;

namespace Velletec.TSS.Client.Tests
{
    /// <summary>The cache the database import engine reads the TSS database through.</summary>
    [TestClass]
    public class CachedTssDbOpsTest
    {
        [TestMethod]
        public void ReadsAreCachedUntilAWriteOfTheSameItem()
        {
            // Calls that are not set up get Moq's defaults (false or null), so only the set-up
            // arguments matter.
            var inner = new Mock<ITssDbOps>();
            inner.Setup(o => o.HasAuth(null, "TSS", "Role", "Obj")).Returns(false);
            inner.Setup(o => o.ReadDataData(null, "TSS", "Obj", SecurityObjectType.Group, "*", "Info", "Name", null)).Returns("old");
            var cached = new CachedTssDbOps(inner.Object);

            Assert.IsFalse(cached.HasAuth(null, "TSS", "Role", "Obj"));
            Assert.IsFalse(cached.HasAuth(null, "TSS", "Role", "Obj"));
            // Two identical reads reach the inner object only once.
            inner.Verify(o => o.HasAuth(null, "TSS", "Role", "Obj"), Times.Once);

            // Inserting the same role and object drops the cached answer, so the next read reaches
            // the inner object and the count becomes 2.
            cached.InsertAuthData(null, "TSS", "Role", "Obj");
            cached.HasAuth(null, "TSS", "Role", "Obj");
            inner.Verify(o => o.HasAuth(null, "TSS", "Role", "Obj"), Times.Exactly(2));

            Assert.AreEqual("old", cached.ReadDataData(null, "TSS", "Obj", SecurityObjectType.Group, "*", "Info", "Name", null));
            inner.Setup(o => o.ReadDataData(null, "TSS", "Obj", SecurityObjectType.Group, "*", "Info", "Name", null)).Returns("new");
            // The inner object now returns "new", but the cached "old" is still returned.
            Assert.AreEqual("old", cached.ReadDataData(null, "TSS", "Obj", SecurityObjectType.Group, "*", "Info", "Name", null));
            // Writing the same object, section and key drops the cached read, so the next read
            // sees "new".
            cached.InsertDataData(null, "TSS", "Obj", "*", "Info", "Name", "new", true);
            Assert.AreEqual("new", cached.ReadDataData(null, "TSS", "Obj", SecurityObjectType.Group, "*", "Info", "Name", null));
        }

        [TestMethod]
        public void ChangesOfAnObjectDropTheCachedReadsOfIt()
        {
            var inner = new Mock<ITssDbOps>();
            inner.Setup(o => o.ReadUserPwd(null, "TSS", "user")).Returns("old");
            inner.Setup(o => o.ReadContainments(null, "TSS", "Group")).Returns(new[] { "user" });
            inner.Setup(o => o.ReadDataData(null, "TSS", "Obj", SecurityObjectType.Group, "*", "Info", "Name", "a")).Returns("a");
            inner.Setup(o => o.ReadDataData(null, "TSS", "Obj", SecurityObjectType.Group, "*", "Info", "Name", "b")).Returns("b");
            var cached = new CachedTssDbOps(inner.Object);

            // Reads that differ only in their last argument are cached apart, each with its own
            // value.
            Assert.AreEqual("a", cached.ReadDataData(null, "TSS", "Obj", SecurityObjectType.Group, "*", "Info", "Name", "a"));
            Assert.AreEqual("b", cached.ReadDataData(null, "TSS", "Obj", SecurityObjectType.Group, "*", "Info", "Name", "b"));

            Assert.AreEqual("old", cached.ReadUserPwd(null, "TSS", "user"));
            inner.Setup(o => o.ReadUserPwd(null, "TSS", "user")).Returns("new");
            // Writing the "%SYS%" Password entry of "user" drops the cached ReadUserPwd of that
            // user.
            cached.InsertDataData(null, "TSS", "user", "*", "%SYS%", "Password", "new", true);
            Assert.AreEqual("new", cached.ReadUserPwd(null, "TSS", "user"));

            CollectionAssert.AreEqual(new[] { "user" }, cached.ReadContainments(null, "TSS", "Group").ToList());
            inner.Setup(o => o.ReadUserPwd(null, "TSS", "user")).Returns((string)null);
            inner.Setup(o => o.ReadContainments(null, "TSS", "Group")).Returns(new string[0]);
            // Deleting "user" drops its password and the containment list that named it, so both
            // reads go back to the inner object.
            cached.DeleteObject(null, "TSS", "user", SecurityObjectType.User);
            Assert.IsNull(cached.ReadUserPwd(null, "TSS", "user"));
            Assert.AreEqual(0, cached.ReadContainments(null, "TSS", "Group").Count());

            // reads of the new id made before a clone or rename are stale after it
            Assert.IsFalse(cached.HasAuth(null, "TSS", "Copy", "Obj"));
            // Both reads cache false for the target ids before the clone and the rename.
            Assert.IsFalse(cached.HasAuth(null, "TSS", "Renamed", "Obj"));
            // It.IsAny makes every role answer true from now on, so only a dropped cache entry can
            // turn the answer into true.
            inner.Setup(o => o.HasAuth(null, "TSS", It.IsAny<string>(), "Obj")).Returns(true);
            // The clone's and the rename's new ids are "Copy" and "Renamed", whose cached reads
            // must be dropped.
            cached.CloneObject(null, "TSS", "Role", "Copy");
            cached.RenameObject(null, "TSS", "Role", "Renamed");
            Assert.IsTrue(cached.HasAuth(null, "TSS", "Copy", "Obj"));
            Assert.IsTrue(cached.HasAuth(null, "TSS", "Renamed", "Obj"));
        }
    }
}

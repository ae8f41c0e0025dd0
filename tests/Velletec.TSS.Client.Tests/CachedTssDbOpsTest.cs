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
            var inner = new Mock<ITssDbOps>();
            inner.Setup(o => o.HasAuth(null, "TSS", "Role", "Obj")).Returns(false);
            inner.Setup(o => o.ReadDataData(null, "TSS", "Obj", SecurityObjectType.Group, "*", "Info", "Name", null)).Returns("old");
            var cached = new CachedTssDbOps(inner.Object);

            Assert.IsFalse(cached.HasAuth(null, "TSS", "Role", "Obj"));
            Assert.IsFalse(cached.HasAuth(null, "TSS", "Role", "Obj"));
            inner.Verify(o => o.HasAuth(null, "TSS", "Role", "Obj"), Times.Once);

            cached.InsertAuthData(null, "TSS", "Role", "Obj");
            cached.HasAuth(null, "TSS", "Role", "Obj");
            inner.Verify(o => o.HasAuth(null, "TSS", "Role", "Obj"), Times.Exactly(2));

            Assert.AreEqual("old", cached.ReadDataData(null, "TSS", "Obj", SecurityObjectType.Group, "*", "Info", "Name", null));
            inner.Setup(o => o.ReadDataData(null, "TSS", "Obj", SecurityObjectType.Group, "*", "Info", "Name", null)).Returns("new");
            Assert.AreEqual("old", cached.ReadDataData(null, "TSS", "Obj", SecurityObjectType.Group, "*", "Info", "Name", null));
            cached.InsertDataData(null, "TSS", "Obj", "*", "Info", "Name", "new", true);
            Assert.AreEqual("new", cached.ReadDataData(null, "TSS", "Obj", SecurityObjectType.Group, "*", "Info", "Name", null));
        }
    }
}

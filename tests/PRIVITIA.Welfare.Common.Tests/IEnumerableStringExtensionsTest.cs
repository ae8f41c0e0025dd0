/*
 * Checks the Remove extension that takes a StringComparison. Removing a string that is not in the
 * list leaves the list unchanged, and under OrdinalIgnoreCase, "b" removes "B".
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Lang;

namespace PRIVITIA.Welfare.Common.Tests
{
    [TestClass]
    public class IEnumerableStringExtensionsTest
    {
        [TestMethod]
        public void RemovingAMissingStringLeavesTheList()
        {
            var list = new List<string> { "a", "B" };
            list.Remove("c", StringComparison.OrdinalIgnoreCase);
            list.Remove("b", StringComparison.OrdinalIgnoreCase);
            CollectionAssert.AreEqual(new[] { "a" }, list);
        }
    }
}

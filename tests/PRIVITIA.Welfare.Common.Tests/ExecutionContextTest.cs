/*
 * Checks that ExecutionContext's copy constructor keeps the theme, font size and property bag,
 * with a property "AccessibilityMode" of "True" expected to show as a true AccessibilityMode flag.
 * It also checks that a context built from only a domain id and a user name has both mode flags
 * false.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Security.Principal;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.Common.Tests
{
    [TestClass]
    public class ExecutionContextTest
    {
        [TestMethod]
        public void CloneKeepsThemeFontSizeAndProperties()
        {
            var context = new ExecutionContext(new GenericConfigurationDomain("d1"), new GenericPrincipal(new GenericIdentity("u"), new string[0]),
                CultureInfo.InvariantCulture, CultureInfo.InvariantCulture, "dark", "12", new Dictionary<string, string> { { "AccessibilityMode", "True" } });

            // Only the clone is asserted on, so any value the copy constructor drops makes the
            // test fail.
            var clone = new ExecutionContext(context);

            Assert.AreEqual("dark", clone.CurrentTheme);
            Assert.AreEqual("12", clone.CurrentFontSize);
            Assert.IsTrue(clone.AccessibilityMode);
        }

        [TestMethod]
        public void ContextOfADomainIdHasNoModesSet()
        {
#pragma warning disable CS0618 // the obsolete constructors are what the case is about
            var context = new ExecutionContext("d1", "u");
#pragma warning restore CS0618
            Assert.IsFalse(context.AccessibilityMode);
            Assert.IsFalse(context.ExtendedGUIMode);
        }
    }
}

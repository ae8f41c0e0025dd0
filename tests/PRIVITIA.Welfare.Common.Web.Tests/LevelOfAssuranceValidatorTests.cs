/*
 * Adds two path rules to LevelOfAssuranceValidator and checks that a path is judged only by its
 * matching rule: /secure/ needs level 3, so level 2 fails there while level 1 passes /open/.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Web.Security;

namespace PRIVITIA.Welfare.Common.Web.Tests
{
    [TestClass]
    public class LevelOfAssuranceValidatorTests
    {
        [TestMethod]
        public void OnlyTheRuleOfTheMatchingPathApplies()
        {
            var validator = new LevelOfAssuranceValidator();
            validator.AddRule("/secure/*", 3);
            validator.AddRule("/open/*", 1);

            Assert.IsTrue(validator.IsValid("/open/page.aspx", 1));
            Assert.IsTrue(validator.IsValid("/secure/page.aspx", 3));
            Assert.IsFalse(validator.IsValid("/secure/page.aspx", 2));
        }
    }
}

/*
 * Checks that AccessToken.TryParse rejects a token whose payload holds a character outside base64,
 * returning false and a null token rather than throwing.
 */
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Security;

namespace PRIVITIA.Welfare.Common.Tests
{
    [TestClass]
    public class AccessTokenTest
    {
        [TestMethod]
        public void TryParseOfATokenWhosePayloadIsNoBase64IsFalse()
        {
            Assert.IsFalse(AccessToken.TryParse("not*base64-c2lnbmF0dXJl-mak1", Encoding.UTF8.GetBytes("key"), out AccessToken token));
            Assert.IsNull(token);
        }
    }
}

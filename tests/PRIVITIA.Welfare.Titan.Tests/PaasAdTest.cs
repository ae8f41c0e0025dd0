/*
 * Tests parsing of the account import, personal ids and AD settings. CreateUserData turns
 * semicolon-separated lines into users and keeps only lines with enough columns and at least one
 * valid id. Ssn widens ten-digit numbers to twelve by choosing the century, AdSettings derives
 * environment and customer from the distinguished name of the user container, and TssIdpUser
 * builds account and group names from its parts.
 */
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Titan.Misc.Container;
using PRIVITIA.Welfare.Titan.Paas.Ad;

namespace PRIVITIA.Welfare.Titan.Tests
{
    [TestClass]
    public class PaasAdTest
    {
        [TestMethod]
        public void CreateUserData_KeepsLinesWithValidIdsOnly()
        {
            // The third column becomes TssId and the fourth and fifth hold person ids; the second
            // line fails its check digit and the fifth has no id, so both are dropped.
            var file = new StringReader(
                "Tolvansson;Tolvan;tolv01;19121212-1212;SE2321000016-1003;Nurse;IFO\n" +
                "Tolvansson;Elva;elva01;19121212-1213;;Nurse;IFO\n" +   // wrong check digit
                "Tolvansson;Tio;tio01;;se2321000016-10AB;Nurse;VoO\n" +
                "too;few;columns\n" +
                "Tolvansson;Nio;nio01;;;Nurse;IFO\n");                  // no id at all

            var users = UserHandlerHelper.CreateUserData(file);

            // The kept users stay in file order.
            CollectionAssert.AreEqual(new[] { "tolv01", "tio01" }, users.Select(u => u.TssId).ToList());
            // The first line has both a number and an id in the fifth column, so it carries two
            // person ids.
            Assert.AreEqual(2, users[0].PersonIds.Count);
            Assert.AreEqual("191212121212", users[0].Ssn.Normalized());
            // An id written in lower case is normalized to upper case.
            Assert.AreEqual("SE2321000016-10AB", users[1].PersonIds.Single().Normalized());
        }

        [TestMethod]
        public void Ssn_NormalizesTenDigitFormsToTwelve()
        {
            // the latest century that puts the birth date in the past, one more back for '+'
            Assert.AreEqual("198501011234", new Ssn("850101-1234").Normalized());
            Assert.AreEqual("201212121212", new Ssn("121212-1212").Normalized());
            Assert.AreEqual("191212121212", new Ssn("121212+1212").Normalized());
            // The factory picks the id type by its name "Ssn", and a twelve-digit number comes
            // back unchanged.
            Assert.AreEqual("191212121212", PersonIdFactory.CreatePersionId("Ssn", "191212121212").Normalized());
        }

        [TestMethod]
        public void AdSettings_ReadsEnvironmentAndCustomerFromDomainContainer()
        {
            var settings = new AdSettings { DomainContainer = "OU=UsersTest,OU=Kommunen,OU=Customers,DC=ad,DC=se" };
            // The first OU "UsersTest" gives "Test", while a plain "Users" gives "Prod"; the
            // second OU is the customer, and GetParentOu drops the first component.
            Assert.AreEqual("Test", settings.EnvironmentType);
            Assert.AreEqual("Kommunen", settings.CustomerName);
            Assert.AreEqual("OU=Kommunen,OU=Customers,DC=ad,DC=se", settings.GetParentOu());
            Assert.AreEqual("Prod", new AdSettings { DomainContainer = "OU=Users,OU=K,DC=ad" }.EnvironmentType);
        }

        [TestMethod]
        public void AdSettings_IsCompleteWithoutProvisioningVersion()
        {
            // Default settings are incomplete; the seven values set below are enough, with no
            // provisioning version set.
            Assert.IsFalse(new AdSettings().IsComplete());
            Assert.IsTrue(new AdSettings { DnsConnectString = "ad.se", DomainContainer = "OU=Users,OU=K,DC=ad", User = "u", Password = "p",
                HomeDirectoryRoot = @"\\fs\home", HomeDrive = "H:", Company = "K" }.IsComplete());
        }

        [TestMethod]
        public void TssIdpUser_CopyKeepsEnvironmentTypeAndDomainIdentifier()
        {
            // The outer object is built by copying the inner one, and the names must survive the
            // copy.
            var copy = new TssIdpUser(new TssIdpUser("T", "0180", "A", "tolv01", "Tolvan Tolvansson",
                new Credentials { User = "u", Password = "p", Domain = "ad.se" }));
            // SamAccountName joins the first three arguments, then "_" and the id: "T" + "0180" +
            // "A" + "_tolv01".
            Assert.AreEqual("T0180A_tolv01", copy.SamAccountName);
            Assert.AreEqual("All_0180A_ProdUtb", copy.AdGroupName);
        }
    }
}

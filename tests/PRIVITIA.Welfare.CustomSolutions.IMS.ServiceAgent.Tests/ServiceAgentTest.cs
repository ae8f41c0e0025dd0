using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ImsHost;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService;

namespace PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.Tests
{
    [TestClass]
    public class ServiceAgentTest
    {
        private static ImsServer _server;
        private ServiceAgent _agent;

        [ClassInitialize]
        public static void StartServer(TestContext context)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new ImsServer(port);
            _server.Store.AddPerson("p1", "Anna Andersson");
            _server.Store.AddPerson("p2", "Bo Berg");
            _server.Store.AddPerson("p3", "Cecilia Carlsson");
            _server.Store.AddGroup("g1", "Klass 7A");
            _server.Store.AddGroup("g2", "Schackklubben");
            _server.Store.AddMember("g1", "p1");
            _server.Store.AddMember("g1", "p2");
            _server.Store.AddMember("g2", "p1");
        }

        [ClassCleanup]
        public static void StopServer()
        {
            _server?.Dispose();
        }

        [TestInitialize]
        public void CreateAgent()
        {
            _agent = new ServiceAgent(_server.Url, "domain1");
        }

        private StatusInfoDType LastStatus()
        {
            return _agent.GetLastResponseStatusInfos().Single();
        }

        [TestMethod]
        public void UpdatePersonThenGetPersonReadsItBack()
        {
            _agent.UpdatePerson("p3", new PersonDType { formatName = "Cecilia Carlsson Dahl" });
            Assert.AreEqual(StatusInfoDTypeCodeMajor.success, LastStatus().codeMajor);

            var person = _agent.GetPerson("p3");

            Assert.AreEqual("Cecilia Carlsson Dahl", person.formatName);
            Assert.AreEqual(StatusInfoDTypeCodeMajor.success, LastStatus().codeMajor);
        }

        [TestMethod]
        public void GetGroupsForPersonReadsItsGroups()
        {
            var groups = _agent.GetGroupsForPerson("p1");

            CollectionAssert.AreEquivalent(new[] { "Klass 7A", "Schackklubben" }, groups.Select(g => g.description.descShort).ToArray());
        }

        [TestMethod]
        public void GetPersonsForGroupReadsTheMembers()
        {
            var members = _agent.GetPersonsForGroup("g1");

            CollectionAssert.AreEquivalent(new[] { "p1", "p2" }, members.Select(m => m.sourcedId.identifier).ToArray());
            Assert.AreEqual("Bo Berg", members.Single(m => m.sourcedId.identifier == "p2").person.formatName);
        }

        [TestMethod]
        public void GetPersonOfUnknownIdGivesFailureStatus()
        {
            var person = _agent.GetPerson("nobody");

            Assert.IsNull(person);
            var status = LastStatus();
            Assert.AreEqual(StatusInfoDTypeCodeMajor.failure, status.codeMajor);
            Assert.AreEqual(StatusInfoDTypeSeverity.error, status.severity);
        }
   
        [TestMethod]
        public void UpdatePersonOfUnknownIdGivesFailureStatus()
        {
            _agent.UpdatePerson("nobody", new PersonDType { formatName = "X" });

            Assert.AreEqual(StatusInfoDTypeCodeMajor.failure, LastStatus().codeMajor);
            Assert.IsNull(_server.Store.GetPerson("nobody"));
        }

        [TestMethod]
        public void CallImsBuildsTheRequestForTheMethodName()
        {
            var response = (readGroupResponse)_agent.CallIMS("readGroup", "g2");

            Assert.AreEqual("Schackklubben", response.group.description.descShort);
            Assert.AreEqual("Klass 7A", _agent.GetGroup("g1").description.descShort);
        }

        [TestMethod]
        public void ReadAllMembershipsByRestWebGetFiltersOnUnits()
        {
            var options = new readOptions { Students = true };
            var filter = new unitFilter { UnitFilterType = unitFilterType.Exclude, UnitNames = new[] { "Schackklubben" } };

            var xml = _agent.ReadAllMembershipsByRestWebGet(new DateTime(2026, 1, 1), options, options, new readOptions(), filter);

            var memberships = (MembershipDType[])EcomRest.MembershipsSerializer.Deserialize(new StringReader(xml));
            Assert.IsTrue(memberships.All(m => m.groupSourcedId.identifier == "g1"));
            CollectionAssert.AreEquivalent(new[] { "p1", "p2" }, memberships.Select(m => m.member.memberSourcedId.identifier).ToArray());
        }
    }
}

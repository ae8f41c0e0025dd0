/*
 * Drives ServiceAgent against an in-process IMS server on a loopback port, which is loaded once
 * per class with four persons, three groups and their memberships. Each test gets a fresh agent
 * bound to the server URL and a domain. It calls one read or update method and checks both the
 * returned objects and the status the agent records for the last response. The typed reads, the
 * wrapper-based bulk reads and the REST variants that return serialized XML all run against the
 * same data, and their date arguments decide which memberships count.
 */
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
        /// <summary>
        /// Shared by every test in the class, so a change made through UpdatePerson persists into
        /// later tests; the ReadAllObjects test reads p3's name from the store for that reason.
        /// </summary>
        private static ImsServer _server;
        private ServiceAgent _agent;

        [ClassInitialize]
        public static void StartServer(TestContext context)
        {
            // Port 0 lets the OS choose a free port; the listener is stopped at once so the server
            // can bind that same number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new ImsServer(port);
            // Each line is one record: a person id and name, a group id and name, or a membership
            // as group id, person id and start time. The g2/p1 membership carries a time of day,
            // which the as-at test relies on.
            _server.Store.Load(new[]
            {
                "person p1 Anna Andersson", "person p2 Bo Berg", "person p3 Cecilia Carlsson", "person p4 David Dahl",
                "group g1 Klass 7A", "group g2 Schackklubben", "group g3 Exempel testskola",
                "member g1 p1 2025-08-15", "member g1 p2 2025-08-15", "member g2 p1 2025-09-01T08:00",
                "member g2 p2 2026-02-10", "member g3 p3 2026-02-01", "member g3 p4 2026-03-02"
            });
        }

        [ClassCleanup]
        public static void StopServer()
        {
            // Null-conditional because ClassInitialize may fail before the server is assigned.
            _server?.Dispose();
        }

        [TestInitialize]
        public void CreateAgent()
        {
            // A new agent per test keeps one test's recorded response status from being seen by
            // the next.
            _agent = new ServiceAgent(_server.Url, "domain1");
        }

        /// <summary>
        /// Read options with only the Students flag set, reused by the bulk-read tests.
        /// </summary>
        private static readonly readOptions Students = new readOptions { Students = true };

        private static unitFilter Units(unitFilterType type, params string[] names)
        {
            return new unitFilter { UnitFilterType = type, UnitNames = names };
        }

        /// <summary>
        /// The agent keeps the status infos of its most recent response; Single makes a call that
        /// yields none or several fail the test here.
        /// </summary>
        private StatusInfoDType LastStatus()
        {
            return _agent.GetLastResponseStatusInfos().Single();
        }

        [TestMethod]
        public void UpdatePersonThenGetPersonReadsItBack()
        {
            // Only formatName is set. The follow-up GetPerson verifies that the server stored it
            // and that a successful read also reports success.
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

            // p1 belongs to g1 and g2 in the loaded data, so the short descriptions are exactly
            // those two group names.
            CollectionAssert.AreEquivalent(new[] { "Klass 7A", "Schackklubben" }, groups.Select(g => g.description.descShort).ToArray());
        }

        [TestMethod]
        public void GetPersonsForGroupReadsTheMembers()
        {
            var members = _agent.GetPersonsForGroup("g1");

            // Each member entry carries both the membership id and the full person record, checked
            // here through p2's formatName.
            CollectionAssert.AreEquivalent(new[] { "p1", "p2" }, members.Select(m => m.sourcedId.identifier).ToArray());
            Assert.AreEqual("Bo Berg", members.Single(m => m.sourcedId.identifier == "p2").person.formatName);
        }

        [TestMethod]
        public void GetPersonOfUnknownIdGivesFailureStatus()
        {
            var person = _agent.GetPerson("nobody");

            // An unknown id yields null rather than an exception; the failure shows only in the
            // recorded status, with error severity.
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
            // Checks the server side too: a failed update must not create the person.
            Assert.IsNull(_server.Store.GetPerson("nobody"));
        }

        [TestMethod]
        public void CallImsBuildsTheRequestForTheMethodName()
        {
            // CallIMS takes an operation name and an id and returns the untyped response, cast
            // here to the readGroup response type; the typed GetGroup read afterwards uses the
            // same agent.
            var response = (readGroupResponse)_agent.CallIMS("readGroup", "g2");

            Assert.AreEqual("Schackklubben", response.group.description.descShort);
            Assert.AreEqual("Klass 7A", _agent.GetGroup("g1").description.descShort);
        }

        [TestMethod]
        public void ReadAllMembershipsByRestWebGetFiltersOnUnits()
        {
            var options = new readOptions { Students = true };
            var filter = new unitFilter { UnitFilterType = unitFilterType.Exclude, UnitNames = new[] { "Schackklubben" } };

            // By this search date only g1 and g2 have started members (g2/p2 and both g3 members
            // start later), so excluding g2 by name leaves g1's two members. The result is XML
            // that MembershipsSerializer turns back into an array.
            var xml = _agent.ReadAllMembershipsByRestWebGet(new DateTime(2026, 1, 1), options, options, new readOptions(), filter);

            var memberships = (MembershipDType[])EcomRest.MembershipsSerializer.Deserialize(new StringReader(xml));
            Assert.IsTrue(memberships.All(m => m.groupSourcedId.identifier == "g1"));
            CollectionAssert.AreEquivalent(new[] { "p1", "p2" }, memberships.Select(m => m.member.memberSourcedId.identifier).ToArray());
        }

        [TestMethod]
        public void ReadAllMembershipsByRestWebGetKeepsUnitNamesWithReservedCharacters()
        {
            // An unencoded '#' would start a URL fragment and cut off the rest of the query. The
            // expected result is g1's two members, because the other included name matches no
            // group.
            var xml = _agent.ReadAllMembershipsByRestWebGet(new DateTime(2026, 1, 1), Students, Students, new readOptions(), Units(unitFilterType.Include, "C#-programmering", "Klass 7A"));

            var memberships = (MembershipDType[])EcomRest.MembershipsSerializer.Deserialize(new StringReader(xml));
            CollectionAssert.AreEquivalent(new[] { "p1", "p2" }, memberships.Select(m => m.member.memberSourcedId.identifier).ToArray());
        }

        [TestMethod]
        public void GetGroupMembersAndGetPersonGroupsReadTheMemberships()
        {
            // GetGroupMembers returns membership entries, not persons; g3 has p3 and p4.
            var members = _agent.GetGroupMembers("g3");

            Assert.AreEqual(StatusInfoDTypeCodeMajor.success, LastStatus().codeMajor);
            CollectionAssert.AreEquivalent(new[] { "p3", "p4" }, members.Select(m => m.memberSourcedId.identifier).ToArray());

            var memberships = _agent.GetPersonGroups("p2");

            // p2 is in g1 and g2, so there are two memberships, each naming p2 as a Person member.
            Assert.AreEqual(2, memberships.Count);
            Assert.IsTrue(memberships.All(m => m.memberSourcedId.identifier == "p2" && m.idType == MemberDTypeIdType.Person));
        }

        [TestMethod]
        public void MembershipReadsOfUnknownIdGiveFailureStatus()
        {
            // Unknown ids give an empty list rather than null, and the failure is carried by the
            // status.
            Assert.AreEqual(0, _agent.GetGroupMembers("nogroup").Count);
            Assert.AreEqual(StatusInfoDTypeCodeMajor.failure, LastStatus().codeMajor);

            Assert.AreEqual(0, _agent.GetPersonGroups("nobody").Count);
            Assert.AreEqual(StatusInfoDTypeCodeMajor.failure, LastStatus().codeMajor);
        }

        [TestMethod]
        public void GetPersonsForGroupWithoutPersonSetGivesEmptyList()
        {
            // GetPersonsForGroup likewise gives an empty list when the response holds no persons.
            Assert.AreEqual(0, _agent.GetPersonsForGroup("nogroup").Count);
            Assert.AreEqual(StatusInfoDTypeCodeMajor.failure, LastStatus().codeMajor);
        }

        [TestMethod]
        public void ReadBatchReadsTheUnitAsAtTheSearchDate()
        {
            // The unit is chosen by group name. At this search date g3 has only p3 started (p4
            // starts later), so the batch holds g3, one membership and one person.
            var batch = _agent.ReadBatch(new DateTime(2026, 2, 15), "Exempel testskola");

            Assert.AreEqual("g3", batch.Groups.Single().sourcedId.identifier);
            Assert.AreEqual("p3", batch.Memberships.Single().member.memberSourcedId.identifier);
            Assert.AreEqual("p3", batch.Persons.Single().sourcedId.identifier);
            Assert.AreEqual("g1", _agent.ReadBatch(new DateTime(2026, 2, 15), "Klass 7A").Groups.Single().sourcedId.identifier);
        }

        [TestMethod]
        public void ReadAllMembershipsReadsThoseStartedByTheSearchDate()
        {
            // g2/p1 changed at 08:00 on the search date: as at that date takes the whole day
            var memberships = _agent.ReadAllMemberships(new DateTime(2025, 9, 1), Students, Students, new readOptions(), Units(unitFilterType.Exclude));

            // Expected are g1's two members and g2/p1, whose start time during the search day
            // counts as started; g2/p2 and the g3 members start later. Every entry is marked ALL.
            CollectionAssert.AreEquivalent(new[] { "g1/p1", "g1/p2", "g2/p1" },
                memberships.Select(m => m.groupSourcedId_identifier + "/" + m.memberSourcedId_identifier).ToArray());
            Assert.IsTrue(memberships.All(m => m.TypeOfExt == "ALL"));
        }

        [TestMethod]
        public void ReadAllObjectsReadsTheUnitsGroupsMembershipsAndMembers()
        {
            // Including two units by name at a date after every start gives g1's and g3's members,
            // their four persons and the two groups. p3's name is read from the store because an
            // update test may have renamed it.
            var objects = _agent.ReadAllObjects(new DateTime(2026, 6, 1), Students, Students, Students, Units(unitFilterType.Include, "Klass 7A", "Exempel testskola"));

            CollectionAssert.AreEquivalent(new[] { "g1/p1", "g1/p2", "g3/p3", "g3/p4" },
                objects.OfType<MembershipExtWrapper>().Select(m => m.groupSourcedId_identifier + "/" + m.memberSourcedId_identifier).ToArray());
            CollectionAssert.AreEquivalent(new[] { "Anna Andersson", "Bo Berg", "David Dahl", _server.Store.GetPerson("p3").formatName },
                objects.OfType<PersonExtWrapper>().Select(p => p.name).ToArray());
            CollectionAssert.AreEquivalent(new[] { "Klass 7A", "Exempel testskola" }, objects.OfType<GroupExtWrapper>().Select(g => g.name).ToArray());

            // The REST variant at an earlier search date, excluding g2, leaves out p4, who has not
            // started by then.
            var xml = _agent.ReadAllObjectsByRestWebGet(new DateTime(2026, 2, 15), Students, Students, Students, Units(unitFilterType.Exclude, "Schackklubben"));

            var rest = (Enterprise)EcomRest.ObjectsSerializer.Deserialize(new StringReader(xml));
            CollectionAssert.AreEquivalent(new[] { "g1", "g3" }, rest.Groups.Select(g => g.sourcedId.identifier).ToArray());
            CollectionAssert.AreEquivalent(new[] { "p1", "p2", "p3" }, rest.Memberships.Select(m => m.member.memberSourcedId.identifier).ToArray());
            CollectionAssert.AreEquivalent(new[] { "p1", "p2", "p3" }, rest.Persons.Select(p => p.sourcedId.identifier).ToArray());
        }

        [TestMethod]
        public void ReadUpdatedMembershipsReadsThoseChangedBetweenTheDates()
        {
            // Between the two dates only g2/p2 and g3/p3 start, and g3/p4 starts after the end
            // date; every entry is marked STARTED.
            var updated = _agent.ReadUpdatedMemberships(new DateTime(2026, 2, 1), new DateTime(2026, 2, 28), Students, Students, Students, Units(unitFilterType.Exclude));

            CollectionAssert.AreEquivalent(new[] { "g2/p2", "g3/p3" },
                updated.Select(m => m.groupSourcedId_identifier + "/" + m.memberSourcedId_identifier).ToArray());
            Assert.IsTrue(updated.All(m => m.TypeOfExt == "STARTED"));

            // Moving the end date to p4's start day brings p4 in, so both g3 members come back.
            var xml = _agent.ReadUpdatedMembershipsRestWebGet(new DateTime(2026, 2, 1), new DateTime(2026, 3, 2), Students, Students, Students, Units(unitFilterType.Include, "Exempel testskola"));

            var rest = (MembershipDType[])EcomRest.MembershipsSerializer.Deserialize(new StringReader(xml));
            CollectionAssert.AreEquivalent(new[] { "p3", "p4" }, rest.Select(m => m.member.memberSourcedId.identifier).ToArray());
        }
    }
}

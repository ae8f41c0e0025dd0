// Stand-in for the data of the proprietary IMS Enterprise Services v1.0 integration host
// (PRIVITIA.Welfare.CustomSolutions.Integration.IISHost) that 023's ServiceAgent talks to:
// persons, groups and memberships (each with the time it was last changed) kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService;

namespace ImsHost
{
    public class ImsStore
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, PersonDType> _persons = new Dictionary<string, PersonDType>();
        private readonly Dictionary<string, GroupDType> _groups = new Dictionary<string, GroupDType>();
        private readonly List<Member> _members = new List<Member>();

        private class Member
        {
            public string GroupId;
            public string PersonId;
            public DateTime Changed;
        }

        public void AddPerson(string id, string formatName)
        {
            lock (_lock) _persons[id] = new PersonDType { formatName = formatName };
        }

        public void AddGroup(string id, string descShort)
        {
            lock (_lock) _groups[id] = new GroupDType { description = new DescriptionDType { descShort = descShort } };
        }

        public void AddMember(string groupId, string personId)
        {
            AddMember(groupId, personId, DateTime.Now);
        }

        /// <summary>Adds the membership, or moves its change time when the person already is a member of the group.</summary>
        public void AddMember(string groupId, string personId, DateTime changed)
        {
            lock (_lock)
            {
                if (!_groups.ContainsKey(groupId) || !_persons.ContainsKey(personId))
                    throw new ArgumentException("Unknown group or person: " + groupId + "/" + personId);
                var member = _members.FirstOrDefault(m => m.GroupId == groupId && m.PersonId == personId);
                if (member == null)
                    _members.Add(member = new Member { GroupId = groupId, PersonId = personId });
                member.Changed = changed;
            }
        }

        public PersonDType GetPerson(string id)
        {
            lock (_lock) return id != null && _persons.TryGetValue(id, out var p) ? p : null;
        }

        public GroupDType GetGroup(string id)
        {
            lock (_lock) return id != null && _groups.TryGetValue(id, out var g) ? g : null;
        }

        /// <summary>Merges the fields given in <paramref name="person"/> into the stored person; false when unknown.</summary>
        public bool UpdatePerson(string id, PersonDType person)
        {
            lock (_lock)
            {
                var stored = GetPerson(id);
                if (stored == null)
                    return false;
                if (person?.formatName != null)
                    stored.formatName = person.formatName;
                return true;
            }
        }

        public PersonIdPairDType[] GetPersonsForGroup(string groupId)
        {
            lock (_lock)
                return _members.Where(m => m.GroupId == groupId).Select(m => PersonPair(m.PersonId)).ToArray();
        }

        public GroupDType[] GetGroupsForPerson(string personId)
        {
            lock (_lock)
                return _members.Where(m => m.PersonId == personId).Select(m => _groups[m.GroupId]).ToArray();
        }

        public MembershipDType[] GetMembershipsForGroup(string groupId)
        {
            lock (_lock)
                return _members.Where(m => m.GroupId == groupId).Select(ToMembership).ToArray();
        }

        public MembershipDType[] GetMembershipsForPerson(string personId)
        {
            lock (_lock)
                return _members.Where(m => m.PersonId == personId).Select(ToMembership).ToArray();
        }

        /// <summary>
        /// The memberships changed from <paramref name="from"/> to <paramref name="to"/> (both included) of the groups
        /// whose unit (description) is (include) or is not (exclude) among <paramref name="unitNames"/>.
        /// </summary>
        public MembershipDType[] GetMemberships(bool include, ICollection<string> unitNames, DateTime from, DateTime to)
        {
            lock (_lock)
                return Members(include, unitNames, from, to).Select(ToMembership).ToArray();
        }

        /// <summary>
        /// The groups whose unit passes the filter, their memberships as at <paramref name="at"/> and the persons in
        /// those memberships.
        /// </summary>
        public Enterprise GetObjects(bool include, ICollection<string> unitNames, DateTime at)
        {
            lock (_lock)
            {
                var groups = _groups.Where(g => InUnits(g.Value, include, unitNames))
                    .Select(g => new GroupIdPairDType { sourcedId = new sourcedId { identifier = g.Key }, group = g.Value })
                    .ToArray();
                var members = Members(include, unitNames, DateTime.MinValue, at).ToList();
                return new Enterprise
                {
                    Persons = members.Select(m => m.PersonId).Distinct().Select(PersonPair).ToArray(),
                    Groups = groups,
                    Memberships = members.Select(ToMembership).ToArray()
                };
            }
        }

        private IEnumerable<Member> Members(bool include, ICollection<string> unitNames, DateTime from, DateTime to)
        {
            return _members.Where(m => m.Changed >= from && m.Changed <= to && InUnits(_groups[m.GroupId], include, unitNames));
        }

        private static bool InUnits(GroupDType group, bool include, ICollection<string> unitNames)
        {
            return unitNames.Contains(group.description.descShort) == include;
        }

        private PersonIdPairDType PersonPair(string personId)
        {
            return new PersonIdPairDType { sourcedId = new sourcedId { identifier = personId }, person = _persons[personId] };
        }

        private static MembershipDType ToMembership(Member m)
        {
            return new MembershipDType
            {
                groupSourcedId = new groupSourcedId { identifier = m.GroupId },
                member = new MemberDType { memberSourcedId = new sourcedId { identifier = m.PersonId }, idType = MemberDTypeIdType.Person }
            };
        }

        /// <summary>
        /// Reads lines "person id name", "group id description" and "member groupId personId [changed]"
        /// (changed: a date/time such as 2026-08-15 or 2026-08-15T08:00; when left out, the time of loading).
        /// </summary>
        public void Load(IEnumerable<string> lines)
        {
            foreach (var line in lines)
            {
                var parts = line.Trim().Split(new[] { ' ' }, 3);
                if (parts.Length < 3 || parts[0].StartsWith("#"))
                    continue;
                switch (parts[0])
                {
                    case "person": AddPerson(parts[1], parts[2]); break;
                    case "group": AddGroup(parts[1], parts[2]); break;
                    case "member":
                        var member = parts[2].Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                        AddMember(parts[1], member[0], member.Length > 1 ? DateTime.Parse(member[1], CultureInfo.InvariantCulture) : DateTime.Now);
                        break;
                }
            }
        }
    }
}

// Stand-in for the data of the proprietary IMS Enterprise Services v1.0 integration host
// (PRIVITIA.Welfare.CustomSolutions.Integration.IISHost) that 023's ServiceAgent talks to:
// persons, groups and memberships kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService;

namespace ImsHost
{
    public class ImsStore
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, PersonDType> _persons = new Dictionary<string, PersonDType>();
        private readonly Dictionary<string, GroupDType> _groups = new Dictionary<string, GroupDType>();
        private readonly List<KeyValuePair<string, string>> _members = new List<KeyValuePair<string, string>>(); // group id, person id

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
            lock (_lock)
            {
                if (!_groups.ContainsKey(groupId) || !_persons.ContainsKey(personId))
                    throw new ArgumentException("Unknown group or person: " + groupId + "/" + personId);
                _members.Add(new KeyValuePair<string, string>(groupId, personId));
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
                return _members.Where(m => m.Key == groupId)
                    .Select(m => new PersonIdPairDType { sourcedId = new sourcedId { identifier = m.Value }, person = _persons[m.Value] })
                    .ToArray();
        }

        public GroupDType[] GetGroupsForPerson(string personId)
        {
            lock (_lock)
                return _members.Where(m => m.Value == personId).Select(m => _groups[m.Key]).ToArray();
        }

        /// <summary>The memberships of the groups whose description is (include) or is not (exclude) among <paramref name="unitNames"/>.</summary>
        public MembershipDType[] GetMemberships(bool include, ICollection<string> unitNames)
        {
            lock (_lock)
                return _members.Where(m => unitNames.Contains(_groups[m.Key].description.descShort) == include)
                    .Select(m => new MembershipDType
                    {
                        groupSourcedId = new groupSourcedId { identifier = m.Key },
                        member = new MemberDType { memberSourcedId = new sourcedId { identifier = m.Value }, idType = MemberDTypeIdType.Person }
                    })
                    .ToArray();
        }

        /// <summary>Reads lines "person id name", "group id description" and "member groupId personId".</summary>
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
                    case "member": AddMember(parts[1], parts[2]); break;
                }
            }
        }
    }
}

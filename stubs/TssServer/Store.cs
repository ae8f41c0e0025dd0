// Stand-in for the TSS server's database (proprietary Windows program): users with passwords and
// roles, security objects with their data and their containment and authority links, and the log, all in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TssServer
{
    public class Store
    {
        // Object types and data scopes as 011's SecurityObjectType / WriteAttribute number them.
        public const int UserType = 2;
        public const int RoleType = 3;
        internal static readonly int[] Scopes = { 1, 2, 4, 8, 16 }; // private, workstation, role, public, global

        internal readonly object Lock = new object();
        internal readonly List<SecurityObject> Objects = new List<SecurityObject>();
        internal readonly List<LogRecord> Log = new List<LogRecord>();

        public Store(string domain)
        {
            Domain = domain;
        }

        public string Domain { get; }

        /// <summary>Adds a user with its password and the roles it may activate.</summary>
        public void AddUser(string id, string password, params string[] roles)
        {
            lock (Lock)
            {
                var user = Find(id, UserType) ?? Add(id, UserType);
                user.Password = password;
                foreach (var role in roles)
                {
                    user.Contains.Add(Find(role, RoleType) ?? Add(role, RoleType));
                }
            }
        }

        internal SecurityObject Find(string id, int type) =>
            Objects.FirstOrDefault(o => string.Equals(o.Id, id, StringComparison.OrdinalIgnoreCase) && (type == 0 || o.Type == type));

        internal SecurityObject Add(string id, int type)
        {
            var obj = new SecurityObject { Id = id, Type = type };
            Objects.Add(obj);
            return obj;
        }

        /// <summary>Removes the object and every containment and authority link to it.</summary>
        internal void Remove(SecurityObject obj)
        {
            Objects.Remove(obj);
            Objects.ForEach(o => o.Contains.Remove(obj));
            Objects.ForEach(o => o.Authorities.Remove(obj));
        }
    }

    internal class SecurityObject
    {
        public string Id;
        public int Type;
        public string Password;
        public readonly List<SecurityObject> Contains = new List<SecurityObject>();
        /// <summary>The objects this one has authority over (e.g. a role over its users).</summary>
        public readonly List<SecurityObject> Authorities = new List<SecurityObject>();
        public readonly List<DataValue> Data = new List<DataValue>();
    }

    /// <summary>A value; Owner names whose private/workstation/role value it is, empty for public/global.</summary>
    internal class DataValue
    {
        public int Scope;
        public string Owner;
        public string Section;
        public string Key;
        public string Value;
    }

    internal class LogRecord
    {
        public string User;
        public string Role;
        public string Workstation;
        public string Time;
        public string Text;
        public int Type;
    }
}

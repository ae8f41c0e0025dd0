// Stand-in for the TSS security server and its name service TNS (proprietary Windows programs):
// one TCP listener on 127.0.0.1 that answers 011's simple requests (request codes of TssCommand)
// and the TNS "Lookup" rpc with its own address as the "tss" server. Of the codes 011 names,
// 11 (GetObjectInfo) is sent by no client and is not served.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TssServer
{
    public class Server : IDisposable
    {
        private const int Failed = 0, Succeeded = 1;
        private const uint SimpleResponse = 2, StreamDone = 160, PrivateConnect = 225, PrivateDisconnect = 226,
            PrivateConfirm = 227, Error = 255;

        private static readonly Dictionary<int, string> StatusText = new Dictionary<int, string>
        {
            { 2, "object does not exist" }, { 3, "containment could not be added" }, { 5, "containment could not be removed" },
            { 10, "object could not be deleted" }, { 11, "object could not be created" },
            { 17, "authority could not be added" }, { 18, "authority could not be removed" },
            { 14, "no authority to create objects" }, { 22, "invalid password" }, { 35, "not a valid user" },
            { 36, "not a valid role" }, { 38, "object not opened for write" }, { 40, "unsupported request" },
            { 50, "invalid domain" },
        };

        private readonly TcpListener _listener;
        private int _sessions;

        public Server(int port, Store store)
        {
            Store = store;
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public Store Store { get; }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public string Address => "127.0.0.1:" + Port;

        public void Start()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Stop();

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // listener stopped
            }
        }

        private void Serve(TcpClient client)
        {
            var session = new Session { Number = Interlocked.Increment(ref _sessions) };
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    while (Wire.ReadFrame(stream, out var control, out var body))
                    {
                        if (control == PrivateDisconnect)
                        {
                            break;
                        }
                        if (control == PrivateConnect)
                        {
                            var r = new Reader(body);
                            r.NullString(); // protocol version
                            r.NullString(); // connecting program and user
                            r.NullString(); // password: checked by the login request
                            session.Domain = r.NullString();
                            Wire.WriteFrame(stream, PrivateConfirm, new byte[0]);
                        }
                        else if (control == 1)
                        {
                            var r = new Reader(body);
                            r.LengthString(); // service name
                            r.Int32();
                            r.Int32();
                            var request = new Reader(r.Bytes(r.Int32()));
                            var reply = new Writer();
                            lock (Store.Lock)
                            {
                                Handle(session, request, reply);
                            }
                            var data = reply.ToArray();
                            Wire.WriteFrame(stream, SimpleResponse,
                                new Writer().Int32(0).Int32(0).LengthString("").Int32(data.Length).Bytes(data).ToArray());
                        }
                        else if (control == StreamDone)
                        {
                            Wire.WriteFrame(stream, StreamDone, Rpc(new Reader(body)));
                        }
                        else
                        {
                            Wire.WriteFrame(stream, Error, new byte[0]);
                        }
                    }
                }
                catch (IOException)
                {
                    // client went away
                }
            }
        }

        // TNS: version 1, "Lookup", type, filter -> the servers of that type, here this server as "tss".
        private byte[] Rpc(Reader request)
        {
            var version = request.Int32();
            if (version != 1 || request.LengthString() != "Lookup")
            {
                return new Writer().Int32(-1).ToArray();
            }
            var type = request.LengthString();
            var filter = request.LengthString();
            var found = string.Equals(type, "tss", StringComparison.OrdinalIgnoreCase) && filter.Length == 0;
            var reply = new Writer().Int32(0).Int32(1).Int32(found ? 1 : 0);
            if (found)
            {
                reply.Int32(1).LengthString("tss").LengthString("tss").LengthString("")
                    .Int32(1).Int32(1).LengthString(Address).Int32(1).LengthString("tcp").LengthString("");
            }
            return reply.ToArray();
        }

        private void Handle(Session s, Reader r, Writer w)
        {
            var code = r.LengthString();
            if (s.User == null && code != "1" && code != "40" && code != "8")
            {
                Fail(s, w, 35);
                return;
            }
            switch (code)
            {
                case "1": // Connect
                case "40": // ConnectSupport
                {
                    var user = Store.Find(r.LengthString(), Store.UserType);
                    var password = r.NullString();
                    s.Workstation = r.LengthString();
                    if (!string.Equals(s.Domain, Store.Domain, StringComparison.OrdinalIgnoreCase))
                    {
                        Fail(s, w, 50);
                    }
                    else if (user == null)
                    {
                        Fail(s, w, 35);
                    }
                    else if (user.Password != password)
                    {
                        Fail(s, w, 22);
                    }
                    else
                    {
                        s.User = user;
                        w.Int32(Succeeded).NullString(string.Join("|", "127.0.0.1", Port, Store.Domain, s.Number))
                            .LengthString(user.Id).Int32(1).LengthString("Domain").LengthString(Store.Domain);
                    }
                    break;
                }
                case "2": // Disconnect
                    s.User = null;
                    s.Role = null;
                    s.Handles.Clear();
                    w.Int32(Succeeded);
                    break;
                case "3": // OpenObject
                {
                    var obj = Store.Find(r.LengthString(), r.Int32());
                    var access = r.Int32();
                    if (obj == null)
                    {
                        Fail(s, w, 2);
                    }
                    else
                    {
                        w.UInt32(s.Open(obj, access));
                    }
                    break;
                }
                case "4": // CloseObject
                    w.Int32(s.Handles.Remove(r.UInt32()) ? Succeeded : Failed);
                    break;
                case "5": // ReadObjectData
                {
                    var h = s.Get(r.UInt32());
                    var section = r.LengthString();
                    var key = r.LengthString();
                    var flags = r.Int32();
                    var value = h == null ? null : Values(s, h.Object, flags)
                        .FirstOrDefault(v => Match(v.Section, section) && Match(v.Key, key));
                    if (value == null)
                    {
                        w.LengthString("");
                        Fail(s, w, 2);
                    }
                    else
                    {
                        w.LengthString(value.Value).Int32(Succeeded);
                    }
                    break;
                }
                case "6": // WriteObjectData
                {
                    var h = s.Get(r.UInt32());
                    var section = r.LengthString();
                    var key = r.LengthString();
                    var value = r.LengthString();
                    var flags = r.Int32();
                    var scope = Store.Scopes.FirstOrDefault(f => (flags & f) != 0);
                    if (h == null || (h.Access & 2) == 0)
                    {
                        Fail(s, w, 38);
                        break;
                    }
                    scope = scope == 0 ? 16 : scope;
                    var owner = Owner(s, scope);
                    h.Object.Data.RemoveAll(v => v.Scope == scope && v.Owner == owner && v.Section == section && v.Key == key);
                    h.Object.Data.Add(new DataValue { Scope = scope, Owner = owner, Section = section, Key = key, Value = value });
                    w.Int32(Succeeded);
                    break;
                }
                case "7": // EnumObjectData: all matching items from the offset, then an end record
                {
                    var h = s.Get(r.UInt32());
                    var section = r.LengthString();
                    var key = r.LengthString();
                    var offset = r.Int32();
                    var flags = r.Int32();
                    var items = h == null ? new List<DataValue>() : Values(s, h.Object, flags)
                        .Where(v => Match(v.Section, section) && Match(v.Key, key)).Skip(offset).ToList();
                    items.ForEach(v => w.LengthString(v.Section).LengthString(v.Key).LengthString(v.Value).Int32(Succeeded));
                    w.LengthString("").LengthString("").LengthString("").Int32(Failed);
                    break;
                }
                case "8": // GetStatus
                    w.LengthString(s.StatusText).Int32(s.Status);
                    break;
                case "9": // WriteLog
                    Store.Log.Add(new LogRecord
                    {
                        User = s.User.Id, Role = s.Role?.Id ?? "", Workstation = s.Workstation,
                        Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                        Text = r.LengthString(), Type = r.Int32(),
                    });
                    w.Int32(Succeeded);
                    break;
                case "10": // DeleteObject: the object opened for write, with its links and data (the delete flags aside)
                {
                    var h = s.Get(r.UInt32());
                    if (h == null || (h.Access & 2) == 0 || !Store.Objects.Contains(h.Object))
                    {
                        Fail(s, w, 10);
                        break;
                    }
                    Store.Remove(h.Object);
                    foreach (var p in s.Handles.Where(p => p.Value.Object == h.Object).Select(p => p.Key).ToList())
                    {
                        s.Handles.Remove(p);
                    }
                    w.Int32(Succeeded);
                    break;
                }
                case "12": // AddContainment: the second object becomes part of the first
                case "13": // AddAuthority: the first object gets authority over the second
                case "14": // RemoveContainment
                case "15": // RemoveAuthority
                {
                    var owner = s.Get(r.UInt32());
                    var other = s.Get(r.UInt32());
                    var links = owner == null ? null : code == "12" || code == "14" ? owner.Object.Contains : owner.Object.Authorities;
                    var add = code == "12" || code == "13";
                    if (links == null || other == null || links.Contains(other.Object) == add)
                    {
                        Fail(s, w, code == "12" ? 3 : code == "13" ? 17 : code == "14" ? 5 : 18);
                        break;
                    }
                    if (add)
                    {
                        links.Add(other.Object);
                    }
                    else
                    {
                        links.Remove(other.Object);
                    }
                    w.Int32(Succeeded);
                    break;
                }
                case "16": // EnumContainment: the objects the object contains (Owner: that contain it)
                case "17": // EnumAuthority: the objects it has authority over (Owner: that have it over it)
                {
                    var h = s.Get(r.UInt32());
                    var offset = r.Int32();
                    var flags = r.Int32();
                    var type = r.Int32();
                    r.Int32(); // chunk size: all are sent at once
                    var id = r.LengthString().Split('|')[0]; // 17: "id|section|key|value", the data filter unused by 011's callers
                    Func<SecurityObject, List<SecurityObject>> links = o => code == "16" ? o.Contains : o.Authorities;
                    var items = h == null ? new List<SecurityObject>() : Linked(h.Object, links, (flags & 1) != 0, (flags & 4) != 0)
                        .Where(o => (type == 0 || o.Type == type) && Match(o.Id, id)).Skip(offset).ToList();
                    items.ForEach(o => w.LengthString(o.Id).Int32(o.Type).Int32(Succeeded));
                    w.LengthString("").Int32(0).Int32(Failed);
                    break;
                }
                case "18": // DeleteLog: the records whose time starts with the given time
                {
                    var time = r.LengthString();
                    w.Int32(Store.Log.RemoveAll(l => InPeriod(l.Time, time)) > 0 ? Succeeded : Failed);
                    break;
                }
                case "19": // EnumLog: the records whose time starts with the given time, from the offset
                {
                    var time = r.LengthString();
                    var offset = r.Int32();
                    foreach (var l in Store.Log.Where(l => InPeriod(l.Time, time)).Skip(offset))
                    {
                        w.LengthString(l.User).LengthString(l.Role).LengthString(l.Workstation).LengthString(l.Time)
                            .LengthString(l.Text).Int32(l.Type).Int32(Succeeded);
                    }
                    w.LengthString("").LengthString("").LengthString("").LengthString("").LengthString("").Int32(0).Int32(Failed);
                    break;
                }
                case "20": // CreateObject: needs an active role
                {
                    var id = r.LengthString();
                    var type = r.Int32();
                    if (s.Role == null)
                    {
                        Fail(s, w, 14);
                    }
                    else if (Store.Find(id, type) != null)
                    {
                        Fail(s, w, 11);
                    }
                    else
                    {
                        // the creating role gets authority over the new object, so it can list and manage it
                        var obj = Store.Add(id, type);
                        s.Role.Authorities.Add(obj);
                        w.UInt32(s.Open(obj, 3));
                    }
                    break;
                }
                case "21": // ActivateRole: a role the user is member of
                {
                    var h = s.Get(r.UInt32());
                    if (h == null || h.Object.Type != Store.RoleType || !s.User.Contains.Contains(h.Object))
                    {
                        Fail(s, w, 36);
                    }
                    else
                    {
                        s.Role = h.Object;
                        w.Int32(Succeeded);
                    }
                    break;
                }
                case "32": // VerifyPassword (user, password, host)
                case "33": // SetPassword (user, old, new, host)
                {
                    var user = Store.Find(r.LengthString(), Store.UserType);
                    var password = r.LengthString();
                    var newPassword = r.LengthString();
                    if (user?.Password != password)
                    {
                        Fail(s, w, 22);
                        break;
                    }
                    if (code == "33")
                    {
                        user.Password = newPassword;
                    }
                    w.Int32(Succeeded);
                    break;
                }
                case "34": // LookupUserId (user, id type, id, host): the TSS user mapped to the id in the
                           // id table TSS.TssIdTabell (section = id type, key = id, value = user), "" when none
                {
                    r.LengthString();
                    var idType = r.LengthString();
                    var id = r.LengthString();
                    var table = Store.Find("TSS.TssIdTabell", 0);
                    w.LengthString(table?.Data.FirstOrDefault(v => v.Scope == 16 && v.Section == idType && v.Key == id)?.Value ?? "");
                    break;
                }
                default:
                    Fail(s, w, 40);
                    break;
            }
        }

        // A log time belongs to the asked period when it starts with it, separators aside: the
        // installer asks by month as "yyyyMM", the import engine by a day as "yyyy-MM-dd".
        private static bool InPeriod(string time, string period)
        {
            return new string(time.Where(char.IsDigit).ToArray())
                .StartsWith(new string(period.Where(char.IsDigit).ToArray()), StringComparison.Ordinal);
        }

        private static void Fail(Session s, Writer w, int status)
        {
            s.Status = status;
            s.StatusText = StatusText[status];
            w.Int32(Failed);
        }

        private static bool Match(string value, string pattern) =>
            pattern.Length == 0 || pattern == "*" || string.Equals(value, pattern, StringComparison.OrdinalIgnoreCase);

        // The objects linked from obj (Owner: linking to obj), with Deep those linked from them in turn.
        private IEnumerable<SecurityObject> Linked(SecurityObject obj, Func<SecurityObject, List<SecurityObject>> links, bool owners, bool deep)
        {
            var found = new List<SecurityObject>();
            var next = new List<SecurityObject> { obj };
            while (next.Count > 0)
            {
                next = next.SelectMany(o => owners ? Store.Objects.Where(x => links(x).Contains(o)) : links(o))
                    .Distinct().Where(o => o != obj && !found.Contains(o)).ToList();
                found.AddRange(next);
                if (!deep)
                {
                    break;
                }
            }
            return found;
        }

        // Private values belong to the user, workstation values to the workstation, role values to the role.
        private static string Owner(Session s, int scope) =>
            scope == 1 ? s.User.Id : scope == 2 ? s.Workstation : scope == 4 ? s.Role?.Id ?? "" : "";

        // The values visible in the scopes asked for (all scopes when none is named).
        private static IEnumerable<DataValue> Values(Session s, SecurityObject obj, int flags) =>
            Store.Scopes.Where(f => (flags & 31) == 0 || (flags & f) != 0)
                .SelectMany(f => obj.Data.Where(v => v.Scope == f && v.Owner == Owner(s, f)));

        private class Session
        {
            public int Number;
            public string Domain;
            public string Workstation;
            public SecurityObject User;
            public SecurityObject Role;
            public int Status = 1;
            public string StatusText = "ok";
            public readonly Dictionary<uint, OpenObject> Handles = new Dictionary<uint, OpenObject>();
            private uint _next;

            public uint Open(SecurityObject obj, int access)
            {
                Handles[++_next] = new OpenObject { Object = obj, Access = access };
                return _next;
            }

            public OpenObject Get(uint pointer) => Handles.TryGetValue(pointer, out var h) ? h : null;
        }

        private class OpenObject
        {
            public SecurityObject Object;
            public int Access;
        }
    }
}

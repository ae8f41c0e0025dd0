/*
 * Wraps one numbered handle (_pointer) and turns each operation on it into a request sent through
 * the shared IConnection. Every method builds a MessageRequest whose first field is a length
 * string chosen by the method. Most requests then carry the handle and the arguments, and the
 * reply is read back field by field in the order it was written, ending with a TssResult. List
 * methods send requests repeatedly and read several items from each reply until the result stops
 * being Succeeded or the reply runs out of data. Close sends one final request and zeroes the
 * handle, and Dispose goes through Close.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.TSS.MessageProtocol;
using System.Linq;

namespace PRIVITIA.Welfare.Common.TSS.Entities
{
    internal class SecurityObject : ISecurityObject, IDisposable
    {
        private readonly IConnection _connection;
        private readonly string _id;
        private readonly SecurityObjectType _type;
        /// <summary>
        /// Not readonly because Close sets it to 0; a value of 0 marks the object as closed for
        /// Close, but other methods still send whatever value it holds.
        /// </summary>
        private uint _pointer;

        #region Construction, Closing
        internal SecurityObject(IConnection connection, string id, SecurityObjectType type, uint pointer)
        {
            _connection = connection;
            _id = id;
            _type = type;
            _pointer = pointer;
        }

        public string Id
        {
            get { return _id; }
        }

        public uint Pointer
        {
            get { return _pointer; }
        }

        public SecurityObjectType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Returns at once on a zero handle, so Close followed by Dispose sends only one request.
        /// The handle is cleared in the finally block, so if sending or reading the result throws,
        /// the object still counts as closed and the exception still propagates.
        /// </summary>
        public void Close()
        {
            if (_pointer == 0) return;

            var request = new MessageRequest()
                        .AppendLengthString("4")
                        .AppendUInt32(_pointer);

            try
            {
                var response = _connection.SendSimpleRequest(request);
                response.ReadTssResult();
            }
            finally
            {
                _pointer = 0;
            }
        }
        #endregion

        #region Read functions
        /// <summary>
        /// Shared by the string and int Read overloads. The last int field carries either a
        /// ReadAttribute value or another object's handle. The reply holds the value string before
        /// the result, so both must be read in that order; for any result other than Succeeded the
        /// value read is dropped and defaultValue is returned.
        /// </summary>
        private string Read(string section, string key, string defaultValue, int attributes)
        {
            var request = new MessageRequest()
                        .AppendLengthString("5")
                        .AppendUInt32(_pointer)
                        .AppendLengthString(section)
                        .AppendLengthString(key)
                        .AppendInt32(attributes);

            var response = _connection.SendSimpleRequest(request);

            var value = response.ReadLengthString();
            var result = response.ReadTssResult();
            return result == TssResult.Succeeded ? value : defaultValue;
        }

        public string Read(string section, string key, string defaultValue, ReadAttribute attributes)
        {
            return Read(section, key, defaultValue, (int)attributes);
        }

        public int Read(string section, string key, int defaultValue, ReadAttribute attributes)
        {
            // The default travels as text, so a failed read hands back the default unchanged. A
            // stored value that is not a valid integer makes int.Parse throw FormatException.
            return int.Parse(Read(section, key, defaultValue.ToString(), attributes));
        }

        public string Read(string section, string key, string defaultValue, ISecurityObject obj)
        {
            // The other object's handle is sent in the same int field that otherwise holds read
            // attributes, cast from uint to int.
            return Read(section, key, defaultValue, (int)obj.Pointer);
        }

        public int Read(string section, string key, int defaultValue, ISecurityObject obj)
        {
            return int.Parse(Read(section, key, defaultValue.ToString(), (int)obj.Pointer));
        }
        #endregion

        #region Write functions
        /// <summary>
        /// Same layout as Read with the value string inserted after the key. Returns true only for
        /// Succeeded, so any other result, SucceededWithEof included, reports false.
        /// </summary>
        bool Write(string section, string key, string value, int attributes)
        {
            var request = new MessageRequest()
                        .AppendLengthString("6")
                        .AppendUInt32(Pointer)
                        .AppendLengthString(section)
                        .AppendLengthString(key)
                        .AppendLengthString(value)
                        .AppendInt32(attributes);

            var response = _connection.SendSimpleRequest(request);

            return response.ReadTssResult() == TssResult.Succeeded;
        }

        public bool Write(string section, string key, string value, WriteAttribute attributes)
        {
            return Write(section, key, value, (int)attributes);
        }

        public bool Write(string section, string key, int value, WriteAttribute attributes)
        {
            // Integers are stored as their ToString text, e.g. 42 becomes "42", which the int Read
            // overloads parse back.
            return Write(section, key, value.ToString(), attributes);
        }

        public bool Write(string section, string key, string value, ISecurityObject obj)
        {
            return Write(section, key, value, (int)obj.Pointer);
        }

        public bool Write(string section, string key, int value, ISecurityObject obj)
        {
            return Write(section, key, value.ToString(), (int)obj.Pointer);
        }
        #endregion

        #region GetDataItems/Enum functions
        /// <summary>
        /// Adds to the caller's collection instead of replacing it, and returns true only if this
        /// call added at least one item. For example, a collection holding 3 items that ends with 5
        /// returns true, and one that stays at 3 returns false.
        /// </summary>
        public bool Enum(ICollection<DataItem> values, string section, string key, EnumAttribute attributes)
        {
            // we only allow to read many values if a * has been specified for partial section/key
            if (section != "*" && key != "*")
                return false;

            // the range sent with each request is *incremental*
            // it is not the actual range of values, only the range number!
            int itemCount = values.Count;

            // send subsequent requests until the request indicates that end of data
            TssResult tssResult = TssResult.Succeeded;
            int range = 0;
            while (tssResult == TssResult.Succeeded)
            {
                // send get request
                var request = new MessageRequest()
                        .AppendLengthString("7")
                        .AppendUInt32(_pointer)
                        .AppendLengthString(section)
                        .AppendLengthString(key)
                        .AppendInt32(range)
                        .AppendInt32((int)attributes)
                        .AppendInt32(50);

                var response = _connection.SendSimpleRequest(request);

                // actual loop to get until end of data
                // resonse can hold MULTIPLE items, we need to chek the TssResult *after* the item is read
                do
                {
                    // read the data item
                    string retrievedSection = response.ReadLengthString();
                    string retrievedKey = response.ReadLengthString();
                    string retrievedValue = response.ReadLengthString();

                    // Read the TssResult on the *end* of response
                    tssResult = response.ReadTssResult();

                    // An item is kept when the result after it is Succeeded or SucceededWithEof.
                    // SucceededWithEof also ends both loops, since each loop only continues on
                    // Succeeded.
                    if (tssResult == TssResult.Succeeded || tssResult == TssResult.SucceededWithEof)
                        values.Add(new DataItem
                        {
                            Section = retrievedSection,
                            Key = retrievedKey,
                            Value = retrievedValue,
                        });
                } while (tssResult == TssResult.Succeeded && !response.EndOfData);

                range++;
            }

            return (values.Count > itemCount);
        }
        #endregion

        #region Containment
        public bool AddContainment(ISecurityObject obj)
        {
            var request = new MessageRequest()
                .AppendLengthString("12")
                .AppendUInt32(Pointer)
                .AppendUInt32(obj.Pointer);

            var response = _connection.SendSimpleRequest(request);

            return response.ReadTssResult() == TssResult.Succeeded;
        }

        public bool RemoveContainment(ISecurityObject obj)
        {
            var request = new MessageRequest()
                .AppendLengthString("14")
                .AppendUInt32(Pointer)
                .AppendUInt32(obj.Pointer);

            var response = _connection.SendSimpleRequest(request);

            return response.ReadTssResult() == TssResult.Succeeded;
        }

        /// <summary>
        /// Pages like Enum, but each request carries the number of containments collected so far
        /// instead of a per-request counter. Only items followed by Succeeded are kept, so an item
        /// followed by SucceededWithEof is dropped. If a reply runs out of data while results are
        /// still Succeeded, another request is sent.
        /// </summary>
        public IEnumerable<Containment> GetContainments(string id, SecurityObjectType type, EnumAttribute attributes)
        {
            var containments = new List<Containment>();

            TssResult tssResult = TssResult.Succeeded;
            while (tssResult == TssResult.Succeeded)
            {
                var request = new MessageRequest()
                    .AppendLengthString("16")
                    .AppendUInt32(Pointer)
                    .AppendInt32(containments.Count)
                    .AppendInt32((int)attributes)
                    .AppendInt32((int)type)
                    .AppendInt32(50)
                    .AppendLengthString(id);

                var response = _connection.SendSimpleRequest(request);

                do
                {
                    // read authority container item
                    var containmentId = response.ReadLengthString();
                    // The type arrives as a raw int and is cast without checking that it is a
                    // defined SecurityObjectType value.
                    var containmentType = (SecurityObjectType)response.ReadInt32();

                    // Read the *last* result from the response
                    tssResult = response.ReadTssResult();

                    if (tssResult == TssResult.Succeeded)
                    {
                        var containment = new Containment 
                                            { 
                                                 Id = containmentId,   
                                                 Type = containmentType
                                              };
                        containments.Add(containment);
                    }

                } while (tssResult == TssResult.Succeeded && !response.EndOfData);
            }

            return containments;
        }
        #endregion

        #region Authorities
        public bool AddAuthority(ISecurityObject obj)
        {
            var request = new MessageRequest()
                .AppendLengthString("13")
                .AppendUInt32(Pointer)
                .AppendUInt32(obj.Pointer);

            var response = _connection.SendSimpleRequest(request);

            return response.ReadTssResult() == TssResult.Succeeded;
        }

        public bool RemoveAuthority(ISecurityObject obj)
        {
            var request = new MessageRequest()
                .AppendLengthString("15")
                .AppendUInt32(Pointer)
                .AppendUInt32(obj.Pointer);

            var response = _connection.SendSimpleRequest(request);

            return response.ReadTssResult() == TssResult.Succeeded;
        }

        public IEnumerable<Authority> GetAuthorities(string id, SecurityObjectType type, EnumAttribute attributes)
        {
            // With empty section, key and value the filter string becomes the id followed by three
            // separators, e.g. "A|||".
            return GetAuthorities(id, string.Empty, string.Empty, string.Empty, type, attributes);
        }

        public IEnumerable<Authority> GetAuthorities(string id, string section, string key, string value, SecurityObjectType type, EnumAttribute attributes)
        {
            var authorities = new List<Authority>();

            TssResult tssResult = TssResult.Succeeded;
            while (tssResult == TssResult.Succeeded)
            {
                var request = new MessageRequest()
                    .AppendLengthString("17")
                    .AppendUInt32(Pointer)
                    .AppendInt32(authorities.Count)
                    .AppendInt32((int)attributes)
                    .AppendInt32((int)type)
                    .AppendInt32(50)
                    .AppendLengthString(id + '|' + section + '|' + key + '|' + value);

                var response = _connection.SendSimpleRequest(request);

                do
                {
                    // read authority item
                    var authorityId = response.ReadLengthString();
                    var authorityType = (SecurityObjectType)response.ReadInt32();

                    // Read the *last* result from the response
                    tssResult = response.ReadTssResult();

                    // Unlike GetContainments, an item followed by SucceededWithEof is kept, but
                    // only while the list is still empty. A reply whose single item ends with
                    // SucceededWithEof yields a one-item list. The same result after earlier items
                    // leaves that last item out.
                    if (tssResult == TssResult.Succeeded || (authorities.Count == 0 && tssResult == TssResult.SucceededWithEof))
                    {
                        var authority = new Authority
                                            {
                                                Id = authorityId,
                                                Type = authorityType
                                            };
                        authorities.Add(authority);
                    }

                } while (tssResult == TssResult.Succeeded && !response.EndOfData);
            }

            return authorities;
        }
        #endregion

        #region GetDataItems
        public IEnumerable<DataItem> GetDataItems(string section, string key, ReadAttribute attributes)
        {
            return GetDataItems(section, key, (int)attributes);
        }

        public IEnumerable<DataItem> GetDataItems(string section, string key, ISecurityObject obj)
        {
            // The other object's handle is passed as the attributes value, as in the Read
            // overloads.
            return GetDataItems(section, key, (int)obj.Pointer);
        }
        #endregion Data items


        #region public LifecareData functions

        public List<string> GetLifecareData(string userId, Dictionary<int, List<string>> filters) {
            // Same as GetLifecareDataForRole with an empty role string.
            return GetLifecareDataForRole(userId, "", filters);
        }

        /// <summary>
        /// Does not send this object's handle. Filters are encoded as their count, then for each
        /// entry the key, the number of values and each value. For example, {1: ["a", "b"]} is sent
        /// as 1, 1, 2, "a", "b".
        /// </summary>
        public List<string> GetLifecareDataForRole(string userId, string role, Dictionary<int, List<string>> filters) {
            MessageRequest request = new MessageRequest()
                .AppendLengthString("43")
                .AppendLengthString(userId)
                .AppendLengthString(role)
                .AppendInt32(filters.Count);

            foreach (KeyValuePair<int, List<string>> pair in filters) {
                request.AppendInt32(pair.Key).AppendInt32(pair.Value.Count);
                foreach (string value in pair.Value) {
                    request.AppendLengthString(value);
                }
            }

            SimpleMessageResponse response = _connection.SendSimpleRequest(request);

            // The reply is a count followed by that many length strings, read in order. A count of
            // 0 or less gives an empty list.
            int count = response.ReadInt32();
            List<string> result = new List<string>();
            for (int i = 0; i < count; i++) {
                string url = response.ReadLengthString();
                result.Add(url);
            }
            return result;
        }

        public bool GetLifecareDataAnyUrl(string userId, string anyFilter) {
            MessageRequest request = new MessageRequest().AppendLengthString("44").AppendLengthString(userId).AppendLengthString(anyFilter);
            SimpleMessageResponse response = _connection.SendSimpleRequest(request);
            // The whole reply is a single bool, with no TssResult read after it.
            return response.ReadBool();
        }
        #endregion public LifecareData functions


        #region Private helper functions
        /// <summary>
        /// Sends the same request code as Enum, but the counter field is dataItems.Count and there
        /// is no "*" check. Only items followed by Succeeded are returned, so an item reported
        /// together with SucceededWithEof is left out.
        /// </summary>
        private IEnumerable<DataItem> GetDataItems(string section, string key, int attributes)
        {
            var dataItems = new List<DataItem>();

            TssResult tssResult = TssResult.Succeeded;
            while (tssResult == TssResult.Succeeded)
            {
                var request = new MessageRequest()
                    .AppendLengthString("7")
                    .AppendUInt32(Pointer)
                    .AppendLengthString(section)
                    .AppendLengthString(key)
                    .AppendInt32(dataItems.Count)
                    .AppendInt32(attributes)
                    .AppendInt32(50);

                var response = _connection.SendSimpleRequest(request);

                do
                {
                    // read data item
                    var retrievedSection = response.ReadLengthString();
                    var retrievedKey = response.ReadLengthString();
                    var retrievedValue = response.ReadLengthString();

                    // Read the *last* result from the response
                    tssResult = response.ReadTssResult();

                    if (tssResult == TssResult.Succeeded)
                    {
                        var item = new DataItem
                        {
                            Section = retrievedSection,
                            Key = retrievedKey,
                            Value = retrievedValue
                        };
                        dataItems.Add(item);
                    }

                } while (tssResult == TssResult.Succeeded && !response.EndOfData);
            }

            return dataItems;
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            // Dispose(true) calls Close, which ignores a zero handle, so disposing after an
            // explicit Close sends nothing.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The handle is released only when disposing is true; a call with false does nothing here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }
        #endregion
    }
}

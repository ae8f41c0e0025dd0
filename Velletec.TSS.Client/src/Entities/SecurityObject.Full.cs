/*
 * Wraps one server-side object handle and turns each operation into a request on the shared
 * connection. Each request starts with a code string followed by the handle; in the filtered
 * listings the handle goes inside a JSON body instead. Link changes and writes read back one
 * result and report true only on success, while reads fall back to a caller default. Listings page
 * through results by resending the request, using the count already collected as the start index,
 * until the server returns a record whose result is not Succeeded. The handle must stay non-zero
 * until Dispose, which releases it on the server once and then zeroes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Velletec.TSS.Client.Abstractions;
using Velletec.TSS.Client.MessageProtocol;

namespace Velletec.TSS.Client.Entities
{
    /// <summary>
    /// Holds no state besides the connection and the handle, so every member is a thin
    /// request/response exchange and all server state lives behind Pointer.
    /// </summary>
    internal class SecurityObject : ISecurityObject, IDisposable
    {
        /// <summary>
        /// Shared by every request this object sends, including the release in Dispose; the
        /// constructor rejects null so later calls never need to check it.
        /// </summary>
        private readonly IConnection _connection;
        
        /// <summary>
        /// Both the connection and the id are required, but pointer is not checked here, so a zero
        /// pointer makes Dispose a no-op from the start.
        /// </summary>
        internal SecurityObject(IConnection connection, string id, SecurityObjectType type, uint pointer)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            
            Id = id ?? throw new ArgumentNullException(nameof(id));
            Type = type;
            Pointer = pointer;
        }

        public string Id { get; }
        public SecurityObjectType Type { get; }
        
        /// <summary>
        /// Sent as the first numeric field of every request; only Dispose changes it, setting it to
        /// zero once the handle has been released.
        /// </summary>
        public uint Pointer { get; private set; }
        
        /// <summary>
        /// Sends the code, this object's handle and the other object's handle, then reads a single
        /// result; any result other than Succeeded gives false, and a null obj throws before
        /// anything is sent.
        /// </summary>
        public async Task<bool> AddAuthorityAsync(ISecurityObject obj)
        {
            var response = await _connection.SendSimpleRequestAsync(
                new MessageRequest()
                    .AppendLengthString("13")
                    .AppendUInt32(Pointer)
                    .AppendUInt32(obj.Pointer)
            );

            return response.ReadTssResult() == TssResult.Succeeded;
        }
        
        /// <summary>
        /// Pages through matches: each pass asks the server to start at authorities.Count, so
        /// records already collected are not requested again. For example, if the first reply holds
        /// 50 successes and then ends, the next request starts at index 50; if that reply holds 3
        /// successes and then a failing record, the method returns 53 items.
        /// </summary>
        public async Task<IEnumerable<IObjectInfo>> GetAuthoritiesAsync(
            string id,
            string section,
            string key,
            string value,
            SecurityObjectType type,
            EnumAttribute attributes
        )
        {
            List<IObjectInfo> authorities = new List<IObjectInfo>();
            TssResult returnCode = TssResult.Succeeded;

            // The only way out is a record whose result is not Succeeded, so the server must end
            // every listing with such a record, even when nothing matches.
            while (returnCode == TssResult.Succeeded)
            {
                // The four filter strings travel as one pipe-joined string; a null part becomes
                // empty through interpolation, so a null key gives "id|section||value".
                MessageRequest request = new MessageRequest()
                    .AppendLengthString("17")
                    .AppendUInt32(Pointer)
                    .AppendInt32(authorities.Count)
                    .AppendInt32((int)attributes)
                    .AppendInt32((int)type)
                    .AppendInt32(50)    // cache number
                    .AppendLengthString($"{id}|{section}|{key}|{value}");

                var response = await _connection.SendSimpleRequestAsync(request);

                // Each record is a name, a type and a result, in that order; the terminating
                // record's name and type are still read to keep the stream aligned, but they are
                // discarded.
                do
                {
                    var name = response.ReadLengthString();
                    var authorityType = (SecurityObjectType)response.ReadInt32();
                    returnCode = response.ReadTssResult();

                    if (returnCode == TssResult.Succeeded)
                    {
                        authorities.Add(
                            new ObjectInfo(name, authorityType)
                        );
                    }
                } while (returnCode == TssResult.Succeeded && !response.EndOfData);
            }

            return authorities;
        }

        /// <summary>
        /// Same paging as GetAuthoritiesAsync, but the arguments go in a JSON body with its own
        /// request code, which allows a status and any number of section/key/value filters.
        /// </summary>
        public async Task<IEnumerable<IObjectInfo>> GetAuthorities2Async(
            string id,
            SecurityObjectType type,
            EnumAttribute attributes,
            SecurityObjectStatus status,
            IEnumerable<EnumFilter> filters,
            LogicOperator filterCondition = LogicOperator.And
        )
        {
            List<IObjectInfo> authorities = new List<IObjectInfo>();
            TssResult returnCode = TssResult.Succeeded;

            while (returnCode == TssResult.Succeeded)
            {
                var requestJson = new StringBuilder();
                // The D format writes the uint handle, the count and the enum values as plain
                // integers, and the doubled braces produce the literal opening brace. For example:
                // {"object":7,"index":0,"flags":1,"type":2,"cachenumber":50,"id":"x","status":0}.
                requestJson.AppendFormat(
                    "{{" +
                        "\"object\":{0:D}," +
                        "\"index\":{1:D}," +
                        "\"flags\":{2:D}," +
                        "\"type\":{3:D}," +
                        "\"cachenumber\":{4:D}," +
                        "\"id\":\"{5}\"," +
                        "\"status\":{6:D}",
                    Pointer,
                    authorities.Count,
                    attributes,
                    type,
                    50,       // cache number
                    EscapeJson(id),
                    status
                );
                // And is the default and is expressed by leaving the flag out, so only Or adds a
                // field.
                if (LogicOperator.Or == filterCondition)
                {
                    requestJson.Append(",\"filterwithor\":true");
                }
                // A null filter collection is treated as no filters, and then the filters field is
                // omitted entirely.
                filters = filters ?? Enumerable.Empty<EnumFilter>();
                filters = filters.ToList();                                                // avoid multiple evaluation
                if (filters.Any())
                {
                    requestJson.Append(",\"filters\": [");
                    // Each filter becomes {"section":..,"key":..,"value":..}; null parts become
                    // empty strings, because EscapeJson returns null and string concatenation
                    // treats it as empty.
                    requestJson.Append(string.Join(",", filters.Select(f => 
                        "{" +
                            "\"section\":\""+EscapeJson(f.Section)+"\"," +
                            "\"key\":\""+EscapeJson(f.Key)+"\"," +
                            "\"value\":\""+EscapeJson(f.Value)+"\"" +
                        "}"
                    )));
                    requestJson.Append("]");
                }
                // Closes the object opened by the format string, whether or not filters were
                // appended.
                requestJson.Append("}");
                
                // Unlike the older listing, the handle and index are sent only inside the JSON
                // string, after the request code.
                var request = new MessageRequest()
                        .AppendLengthString("46")
                        .AppendLengthString(requestJson.ToString())
                ;

                var response = await _connection.SendSimpleRequestAsync(request);

                // The reply format matches the older listing, so the same name/type/result record
                // loop applies.
                do
                {
                    var name = response.ReadLengthString();
                    var authorityType = (SecurityObjectType)response.ReadInt32();
                    returnCode = response.ReadTssResult();

                    if (returnCode == TssResult.Succeeded)
                    {
                        authorities.Add(
                            new ObjectInfo(name, authorityType)
                        );
                    }
                } while (returnCode == TssResult.Succeeded && !response.EndOfData);
            }

            return authorities;
        }
        
        public async Task<bool> RemoveAuthorityAsync(ISecurityObject obj)
        {
            var response = await _connection.SendSimpleRequestAsync(
                new MessageRequest()
                    .AppendLengthString("15")
                    .AppendUInt32(Pointer)
                    .AppendUInt32(obj.Pointer)
                );

            return response.ReadTssResult() == TssResult.Succeeded;
        }
        
        public async Task<bool> AddContainmentAsync(ISecurityObject obj)
        {
            var response = await _connection.SendSimpleRequestAsync(
                new MessageRequest()
                    .AppendLengthString("12")
                    .AppendUInt32(Pointer)
                    .AppendUInt32(obj.Pointer)
                    
            );

            return response.ReadTssResult() == TssResult.Succeeded;
        }

        /// <summary>
        /// Pages like GetAuthoritiesAsync, but it filters only by id, type and attribute flags,
        /// sending the id as a plain string without section, key or value.
        /// </summary>
        public async Task<IEnumerable<IObjectInfo>> GetContainmentsAsync(
            string id,
            SecurityObjectType type,
            EnumAttribute attributes
        )
        {
            List<IObjectInfo> containments = new List<IObjectInfo>();
            TssResult returnCode = TssResult.Succeeded;

            while (returnCode == TssResult.Succeeded)
            {
                MessageRequest request = new MessageRequest()
                    .AppendLengthString("16")
                    .AppendUInt32(Pointer)
                    .AppendInt32(containments.Count)
                    .AppendInt32((int)attributes)
                    .AppendInt32((int)type)
                    .AppendInt32(50)    // cache number
                    .AppendLengthString(id);

                var response = await _connection.SendSimpleRequestAsync(request);

                do
                {
                    var name = response.ReadLengthString();
                    var containmentType = (SecurityObjectType)response.ReadInt32();
                    returnCode = response.ReadTssResult();

                    if (returnCode == TssResult.Succeeded)
                    {
                        containments.Add(
                            new ObjectInfo(name, containmentType)
                        );
                    }
                } while (returnCode == TssResult.Succeeded && !response.EndOfData);
            }

            return containments;
        }
        
        /// <summary>
        /// Same JSON request as GetAuthorities2Async with a different request code; the two must be
        /// kept in step if the JSON fields change.
        /// </summary>
        public async Task<IEnumerable<IObjectInfo>> GetContainments2Async(
            string id,
            SecurityObjectType type,
            EnumAttribute attributes,
            SecurityObjectStatus status,
            IEnumerable<EnumFilter> filters,
            LogicOperator filterCondition = LogicOperator.And
        )
        {
            List<IObjectInfo> containments = new List<IObjectInfo>();
            TssResult returnCode = TssResult.Succeeded;

            while (returnCode == TssResult.Succeeded)
            {
                var requestJson = new StringBuilder();
                requestJson.AppendFormat(
                    "{{" +
                        "\"object\":{0:D}," +
                        "\"index\":{1:D}," +
                        "\"flags\":{2:D}," +
                        "\"type\":{3:D}," +
                        "\"cachenumber\":{4:D}," +
                        "\"id\":\"{5}\"," +
                        "\"status\":{6:D}",
                    Pointer,
                    containments.Count,
                    attributes,
                    type,
                    50,       // cache number
                    EscapeJson(id),
                    status
                );
                if (LogicOperator.Or == filterCondition)
                {
                    requestJson.Append(",\"filterwithor\":true");
                }
                filters = filters ?? Enumerable.Empty<EnumFilter>();
                filters = filters.ToList();                                                // avoid multiple evaluation
                if (filters.Any())
                {
                    requestJson.Append(",\"filters\": [");
                    requestJson.Append(string.Join(",", filters.Select(f => 
                        "{" +
                            "\"section\":\""+EscapeJson(f.Section)+"\"," +
                            "\"key\":\""+EscapeJson(f.Key)+"\"," +
                            "\"value\":\""+EscapeJson(f.Value)+"\"" +
                        "}"
                    )));
                    requestJson.Append("]");
                }
                requestJson.Append("}");
                
                var request = new MessageRequest()
                        .AppendLengthString("50")
                        .AppendLengthString(requestJson.ToString())
                ;

                var response = await _connection.SendSimpleRequestAsync(request);

                do
                {
                    var name = response.ReadLengthString();
                    var containmentType = (SecurityObjectType)response.ReadInt32();
                    returnCode = response.ReadTssResult();

                    if (returnCode == TssResult.Succeeded)
                    {
                        containments.Add(
                            new ObjectInfo(name, containmentType)
                        );
                    }
                } while (returnCode == TssResult.Succeeded && !response.EndOfData);
            }

            return containments;
        }

        /// <summary>
        /// Mirrors AddContainmentAsync with its own code: this object's handle, then the other's
        /// handle, and true only when the result is Succeeded.
        /// </summary>
        public async Task<bool> RemoveContainmentAsync(ISecurityObject obj)
        {
            var response = await _connection.SendSimpleRequestAsync(
                new MessageRequest()
                    .AppendLengthString("14")
                    .AppendUInt32(Pointer)
                    .AppendUInt32(obj.Pointer)
            );

            return response.ReadTssResult() == TssResult.Succeeded;
        }

        /// <summary>
        /// Lists section/key/value entries of this object, with the same index-based paging; here
        /// the request places the strings before the index, flags and cache number.
        /// </summary>
        public async Task<IEnumerable<IDataItem>> GetDataItemsAsync(
            string section,
            string key,
            ReadAttribute attributes
        )
        {
            List<IDataItem> dataItems = new List<IDataItem>();

            TssResult returnCode = TssResult.Succeeded;

            while (returnCode == TssResult.Succeeded)
            {
                var request = new MessageRequest()
                    .AppendLengthString("7")
                    .AppendUInt32(Pointer)
                    .AppendLengthString(section)
                    .AppendLengthString(key)
                    .AppendInt32(dataItems.Count)
                    .AppendInt32((int)attributes)
                    .AppendInt32(50)    // cache number
                    ;

                var response = await _connection.SendSimpleRequestAsync(request);

                // Each record carries section, key and value followed by the result, and all three
                // strings must be read before the result to stay aligned.
                do
                {
                    var retrievedSection = response.ReadLengthString();
                    var retrievedKey = response.ReadLengthString();
                    var retrievedValue = response.ReadLengthString();

                    returnCode = response.ReadTssResult();
                    if (returnCode == TssResult.Succeeded)
                    {
                        dataItems.Add(
                            new DataItem(retrievedSection, retrievedKey, retrievedValue)
                        );
                    }
                } while (returnCode == TssResult.Succeeded && !response.EndOfData);
            }

            return dataItems;
        }
        
        /// <summary>
        /// Blocks on .Result for each page instead of awaiting, so the caller's thread waits for
        /// every page; failures surface wrapped in AggregateException, and the returned task is
        /// always already completed.
        /// </summary>
        private Task<IEnumerable<IDataItem>> GetDataItemsAsync(
            string section,
            string key,
            int attributes
        )
        {
            List<IDataItem> dataItems = new List<IDataItem>();

            TssResult returnCode = TssResult.Succeeded;

            while (returnCode == TssResult.Succeeded)
            {
                var request = new MessageRequest()
                    .AppendLengthString("7")
                    .AppendUInt32(Pointer)
                    .AppendLengthString(section)
                    .AppendLengthString(key)
                    .AppendInt32(dataItems.Count)
                    .AppendInt32(attributes)
                    .AppendInt32(50)    // cache number
                ;

                // .Result waits synchronously for this page before the loop decides whether to
                // send another.
                var response = _connection.SendSimpleRequestAsync(request).Result;

                do
                {
                    var retrievedSection = response.ReadLengthString();
                    var retrievedKey = response.ReadLengthString();
                    var retrievedValue = response.ReadLengthString();

                    returnCode = response.ReadTssResult();
                    if (returnCode == TssResult.Succeeded)
                    {
                        dataItems.Add(
                            new DataItem(retrievedSection, retrievedKey, retrievedValue)
                        );
                    }
                } while (returnCode == TssResult.Succeeded && !response.EndOfData);
            }

            return Task.FromResult((IEnumerable<IDataItem>)dataItems);
        }
        
        /// <summary>
        /// The other object's handle is sent in the same int slot that the public overload fills
        /// with ReadAttribute flags; the unchecked cast keeps all 32 bits, so a large handle
        /// arrives unchanged on the wire.
        /// </summary>
        public Task<IEnumerable<IDataItem>> GetDataItemsAsync(
            string section,
            string key,
            ISecurityObject obj
        )
        {
            return GetDataItemsAsync(section, key, (int)obj.Pointer);
        }

        /// <summary>
        /// The reply holds the value followed by the result, so the value is read first even when
        /// it will be discarded.
        /// </summary>
        public async Task<string> ReadAsync(
            string section,
            string key,
            string defaultValue,
            ReadAttribute attributes
        )
        {
            var response = await _connection.SendSimpleRequestAsync(
                new MessageRequest()
                    .AppendLengthString("5")
                    .AppendUInt32(Pointer)
                    .AppendLengthString(section)
                    .AppendLengthString(key)
                    .AppendInt32((int)attributes)
                    );

            string value = response.ReadLengthString();
            // Any result other than Succeeded, including a missing entry, returns defaultValue,
            // which may itself be null.
            return response.ReadTssResult() == TssResult.Succeeded ? value : defaultValue;
        }
        
        /// <summary>
        /// Sends the other object's handle where the attribute flags would otherwise go, through
        /// the private overload.
        /// </summary>
        public Task<string> ReadAsync(
            string section,
            string key,
            string defaultValue,
            ISecurityObject obj
        )
        {
            return ReadAsync(section, key, defaultValue, (int)obj.Pointer);
        }
        
        /// <summary>
        /// Synchronous like the private GetDataItemsAsync: it waits on .Result and returns a
        /// completed task, so exceptions arrive wrapped in AggregateException rather than as the
        /// original type.
        /// </summary>
        private Task<string> ReadAsync(
            string section,
            string key,
            string defaultValue,
            int attributes
        )
        {
            var request = new MessageRequest()
                .AppendLengthString("5")
                .AppendUInt32(Pointer)
                .AppendLengthString(section)
                .AppendLengthString(key)
                .AppendInt32(attributes);

            var response = _connection.SendSimpleRequestAsync(request).Result;
            string value = response.ReadLengthString();
            // Same rule as the public overload, with the condition reversed: a non-success result
            // yields defaultValue.
            return Task.FromResult(response.ReadTssResult() != TssResult.Succeeded ? defaultValue : value);
        }


        /// <summary>
        /// Both public overloads send the same request; they differ only in what fills the final
        /// int field.
        /// </summary>
        public async Task<bool> WriteAsync(
            string section,
            string key,
            string value,
            WriteAttribute attributes
        )
        {
            return await WriteAsync(section, key, value, (int)attributes);
        }
        
        /// <summary>
        /// Passes the other object's handle in the int field that otherwise carries WriteAttribute
        /// flags.
        /// </summary>
        public async Task<bool> WriteAsync(
            string section,
            string key,
            string value,
            ISecurityObject obj
        )
        {
            return await WriteAsync(section, key, value, (int)obj.Pointer);
        }
        
        /// <summary>
        /// The field order is code, handle, section, key, value, then the int; the result alone
        /// decides the returned bool.
        /// </summary>
        private async Task<bool> WriteAsync(
            string section,
            string key,
            string value,
            int attributes
        )
        {
            var response = await _connection.SendSimpleRequestAsync(
                new MessageRequest()
                    .AppendLengthString("6")
                    .AppendUInt32(Pointer)
                    .AppendLengthString(section)
                    .AppendLengthString(key)
                    .AppendLengthString(value)
                    .AppendInt32(attributes)
                );

            return response.ReadTssResult() == TssResult.Succeeded;
        }

        /// <summary>
        /// Null and empty text come back unchanged; null later renders as an empty JSON string.
        /// </summary>
        private static string EscapeJson(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            // Backslashes are doubled before quotes are escaped; in the reverse order the
            // backslash added in front of each quote would be doubled again. For example, a"b\c
            // becomes a\"b\\c.
            var escaped = new StringBuilder(text.Length);
            foreach (char c in text.Replace("\\", "\\\\").Replace("\"", "\\\""))
            {
                if (c < ' ')
                    escaped.Append("\\u").Append(((int)c).ToString("x4"));
                else
                    escaped.Append(c);
            }
            return escaped.ToString();
        }

        #region IDisposable

        /// <summary>
        /// Suppressing finalization has no effect on release, because the server request is only
        /// sent when disposing is true.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A zero Pointer marks a handle that is already released, so a second Dispose sends
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (Pointer == 0)
                return;

            // With disposing false nothing is sent and Pointer stays unchanged.
            if (!disposing)
                return;

            // The release request carries only its code and the handle.
            var request = new MessageRequest()
                .AppendLengthString("4")
                .AppendUInt32(Pointer);

            try
            {
                // GetAwaiter().GetResult() blocks until the reply arrives and rethrows the
                // original exception rather than an AggregateException.
                var response = _connection.SendSimpleRequestAsync(request)
                    .GetAwaiter()
                    .GetResult();

                // The result is read but ignored, so Dispose gives no sign of whether the server
                // released the handle.
                response.ReadTssResult();
            }
            finally
            {
                // Runs even when sending throws, so a failed release is never retried and any
                // later request from this object carries a zero handle.
                Pointer = 0;
            }
        }

        #endregion
    }
}

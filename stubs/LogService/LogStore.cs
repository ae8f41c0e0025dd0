// Stand-in for the log service's storage: the SysLog items, audit entries and API log entries that the writers
// posted, kept in memory, with the filtering and counting that the browse and administration routes answer from.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIVITIA.Welfare.Common.Contracts.LogService.V1;

namespace LogService
{
    /// <summary>An item as 001's Diagnostics.Client.SysLogClient posts it to api/syslog/v1/items.</summary>
    [DataContract]
    public class PostedSysLogItem
    {
        [DataMember] public string ApplicationKey { get; set; }
        [DataMember] public string Content { get; set; }
        [DataMember] public List<SysLogItemContext> Context { get; set; }
        [DataMember] public string CorrelationId { get; set; }
        [DataMember] public string Domain { get; set; }
        // the writer's own facility numbers: 0 Application, 1 Security
        [DataMember] public int Facility { get; set; }
        [DataMember] public string HostName { get; set; }
        [DataMember] public int LogLevel { get; set; }
        [DataMember] public DateTime LogTime { get; set; }
        [DataMember] public string Message { get; set; }
        [DataMember] public string Source { get; set; }
    }

    /// <summary>An API log entry in the JSON form of 001's RestApiLogServiceClient (duration as hh:mm:ss.fffffff).</summary>
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public class ApiLogEntryJson
    {
        public const string TimespanFormat = @"hh\:mm\:ss\.fffffff";

        [DataMember] public int Id { get; set; }
        [DataMember] public string DomainId { get; set; }
        [DataMember] public ApiLogEntrySource Source { get; set; }
        [DataMember] public string Consumer { get; set; }
        [DataMember] public string Provider { get; set; }
        [DataMember] public string Api { get; set; }
        [DataMember] public string Method { get; set; }
        [DataMember] public DateTime StartTime { get; set; }
        [DataMember] public string Duration { get; set; }
        [DataMember] public ApiLogEntryStatus Status { get; set; }
        [DataMember] public IEnumerable<ApiLogEntryProperty> Properties { get; set; }

        internal bool Archived;

        internal TimeSpan DurationValue
        {
            get { return TimeSpan.ParseExact(Duration ?? "00:00:00.0000000", TimespanFormat, null); }
        }
    }

    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public class ApiLogFilterJson
    {
        [DataMember] public string DomainId { get; set; }
        [DataMember] public ApiLogEntrySource? Source { get; set; }
        [DataMember] public string Consumer { get; set; }
        [DataMember] public string Provider { get; set; }
        [DataMember] public string Api { get; set; }
        [DataMember] public string Method { get; set; }
        [DataMember] public DateTime? StartTimeFrom { get; set; }
        [DataMember] public DateTime? StartTimeTo { get; set; }
        [DataMember] public string DurationLongerThan { get; set; }
        [DataMember] public string DurationShorterThan { get; set; }
        [DataMember] public ApiLogEntryStatus? Status { get; set; }
        [DataMember] public IEnumerable<ApiLogEntryProperty> Properties { get; set; }
    }

    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public class ApiLogBrowseResultJson
    {
        [DataMember] public int Offset { get; set; }
        [DataMember] public int Count { get; set; }
        [DataMember] public int TotalCount { get; set; }
        [DataMember] public IEnumerable<ApiLogEntryJson> LogEntries { get; set; }
    }

    /// <summary>A filter value the service cannot use (answered with 400 Bad Request).</summary>
    public class BadFilterException : Exception
    {
        public BadFilterException(string message) : base(message) { }
    }

    public class LogStore
    {
        private readonly object _lock = new object();
        private readonly List<SysLogItem> _sysLog = new List<SysLogItem>();
        private readonly List<AuditLog> _audit = new List<AuditLog>();
        private readonly List<ApiLogEntryJson> _apiLog = new List<ApiLogEntryJson>();
        private int _lastSysLogId, _lastAuditId, _lastApiLogId;

        // ---------------- SysLog

        public void AddSysLog(IEnumerable<SysLogItem> items)
        {
            lock (_lock)
                foreach (var item in items)
                {
                    item.ItemId = ++_lastSysLogId;
                    _sysLog.Add(item);
                }
        }

        public static SysLogItem FromPosted(PostedSysLogItem posted)
        {
            if (!Enum.IsDefined(typeof(SysLogLevel), posted.LogLevel))
                throw new BadFilterException("unknown log level " + posted.LogLevel);
            return new SysLogItem
            {
                ApplicationKey = posted.ApplicationKey,
                Content = posted.Content,
                Context = posted.Context ?? new List<SysLogItemContext>(),
                CorrelationId = posted.CorrelationId,
                Domain = posted.Domain,
                Facility = posted.Facility == 1 ? SysLogFacility.Security : SysLogFacility.Application,
                HostName = posted.HostName,
                LogLevel = (SysLogLevel)posted.LogLevel,
                LogTime = posted.LogTime,
                Message = posted.Message,
                MessageCount = 1,
                Source = posted.Source,
            };
        }

        public SysLogItem[] BrowseSysLog(SysLogFilter filter)
        {
            lock (_lock)
            {
                var found = _sysLog.Where(i => Matches(i, filter))
                    .OrderByDescending(i => i.LogTime.ToUniversalTime()).ThenByDescending(i => i.ItemId);
                return (filter.ItemCount > 0 ? found.Take(filter.ItemCount) : found).ToArray();
            }
        }

        public SysLogItem[] SysLogByCorrelationId(string correlationId)
        {
            lock (_lock)
                return _sysLog.Where(i => i.CorrelationId == correlationId).OrderBy(i => i.ItemId).ToArray();
        }

        public SysLogItem SysLogItemById(int id)
        {
            lock (_lock)
                return _sysLog.FirstOrDefault(i => i.ItemId == id);
        }

        public int DeleteSysLog(SysLogFilter filter)
        {
            lock (_lock)
                return _sysLog.RemoveAll(i => Matches(i, filter));
        }

        public string[] SysLogValues(string domainId, Func<SysLogItem, string> value)
        {
            lock (_lock)
                return _sysLog.Where(i => domainId == null || Same(i.Domain, domainId)).Select(value)
                    .Where(v => !string.IsNullOrEmpty(v)).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(v => v).ToArray();
        }

        private static bool Matches(SysLogItem item, SysLogFilter filter)
        {
            return Wanted(filter.Domain, item.Domain)
                && Wanted(filter.SubDomain, item.SubDomain)
                && Wanted(filter.HostName, item.HostName)
                && Wanted(filter.Source, item.Source)
                && Wanted(filter.CorrelationId, item.CorrelationId)
                && Wanted(filter.ApplicationKey, item.ApplicationKey)
                && (filter.LogLevel == null || filter.LogLevel == item.LogLevel)
                && (filter.Facility == null || filter.Facility == item.Facility)
                && (filter.StartDateTime == default(DateTime) || item.LogTime.ToUniversalTime() >= filter.StartDateTime.ToUniversalTime())
                && (filter.EndDateTime == default(DateTime) || item.LogTime.ToUniversalTime() <= filter.EndDateTime.ToUniversalTime())
                && (string.IsNullOrEmpty(filter.LogContext) || (item.Context ?? new List<SysLogItemContext>()).Any(c =>
                        Contains(c.Key, filter.LogContext) || Contains(c.Value, filter.LogContext)));
        }

        // ---------------- audit log

        public void AddAudit(IEnumerable<AuditLog> logs)
        {
            lock (_lock)
                foreach (var log in logs)
                {
                    log.Id = ++_lastAuditId;
                    _audit.Add(log);
                }
        }

        public AuditLogList BrowseAudit(AuditFilter filter, int offset, int count)
        {
            lock (_lock)
            {
                var found = _audit.Where(l => Matches(l, filter)).OrderByDescending(l => l.Created.ToUniversalTime()).ThenByDescending(l => l.Id).ToList();
                var page = found.Skip(offset).Take(count).ToArray();
                return new AuditLogList { Offset = offset, Count = page.Length, TotalCount = found.Count, Logs = page };
            }
        }

        public int CountAudit(AuditFilter filter)
        {
            lock (_lock)
                return _audit.Count(l => Matches(l, filter));
        }

        public AuditFilterOptions AuditOptions()
        {
            lock (_lock)
                return new AuditFilterOptions
                {
                    Categories = Distinct(_audit.Select(l => l.Category)),
                    Applications = Distinct(_audit.Select(l => l.Application)),
                    Methods = Distinct(_audit.Select(l => l.Method)),
                    MetaDomainIds = Distinct(_audit.Select(l => l.MetaDomainId)),
                    TssDomainIds = Distinct(_audit.Select(l => l.TssDomainId)),
                };
        }

        private static bool Matches(AuditLog log, AuditFilter filter)
        {
            return (filter.Start == null || log.Created.ToUniversalTime() >= filter.Start.Value.ToUniversalTime())
                && (filter.Stop == null || log.Created.ToUniversalTime() <= filter.Stop.Value.ToUniversalTime())
                && Wanted(filter.Category, log.Category)
                && Wanted(filter.Application, log.Application)
                && Wanted(filter.Method, log.Method)
                && (filter.Status == AuditStatus.Any || filter.Status == log.Status)
                && Wanted(filter.MetaDomainId, log.MetaDomainId)
                && Wanted(filter.TssDomainId, log.TssDomainId)
                && Wanted(filter.UserId, log.UserId)
                && Wanted(filter.PersonId, log.PersonId)
                && Wanted(filter.Delegate, log.Delegate);
        }

        // ---------------- API log

        public void AddApiLog(IEnumerable<ApiLogEntryJson> entries)
        {
            lock (_lock)
                foreach (var entry in entries)
                {
                    try { var unused = entry.DurationValue; }
                    catch (FormatException) { throw new BadFilterException("duration '" + entry.Duration + "'"); }
                    entry.Id = ++_lastApiLogId;
                    _apiLog.Add(entry);
                }
        }

        public ApiLogBrowseResultJson BrowseApiLog(ApiLogFilterJson filter, bool includeProperties, int offset, int count)
        {
            var match = ApiLogMatcher(filter);
            lock (_lock)
            {
                var found = _apiLog.Where(e => !e.Archived && match(e)).OrderByDescending(e => e.StartTime.ToUniversalTime()).ThenByDescending(e => e.Id).ToList();
                var page = found.Skip(offset).Take(count).Select(e => Copy(e, includeProperties)).ToArray();
                return new ApiLogBrowseResultJson { Offset = offset, Count = page.Length, TotalCount = found.Count, LogEntries = page };
            }
        }

        public int CountApiLog(ApiLogFilterJson filter)
        {
            var match = ApiLogMatcher(filter);
            lock (_lock)
                return _apiLog.Count(e => !e.Archived && match(e));
        }

        public ApiLogEntryJson ApiLogEntryById(int id)
        {
            lock (_lock)
            {
                var entry = _apiLog.FirstOrDefault(e => e.Id == id && !e.Archived);
                return entry == null ? null : Copy(entry, true);
            }
        }

        public ApiLogFilterOptions ApiLogOptions()
        {
            lock (_lock)
            {
                var live = _apiLog.Where(e => !e.Archived).ToList();
                return new ApiLogFilterOptions
                {
                    DomainIds = Distinct(live.Select(e => e.DomainId)),
                    Consumers = Distinct(live.Select(e => e.Consumer)),
                    Providers = Distinct(live.Select(e => e.Provider)),
                    Apis = Distinct(live.Select(e => e.Api)),
                    Methods = Distinct(live.Select(e => e.Method)),
                };
            }
        }

        /// <summary>Moves the live entries that started before olderThan to the archive.</summary>
        public int ArchiveApiLog(DateTime olderThan)
        {
            lock (_lock)
            {
                var old = _apiLog.Where(e => !e.Archived && e.StartTime.ToUniversalTime() < olderThan.ToUniversalTime()).ToList();
                old.ForEach(e => e.Archived = true);
                return old.Count;
            }
        }

        /// <summary>Deletes the live (archived: false) or archived (true) entries that started before olderThan.</summary>
        public int DeleteApiLog(DateTime olderThan, bool archived)
        {
            lock (_lock)
                return _apiLog.RemoveAll(e => e.Archived == archived && e.StartTime.ToUniversalTime() < olderThan.ToUniversalTime());
        }

        private static Func<ApiLogEntryJson, bool> ApiLogMatcher(ApiLogFilterJson filter)
        {
            var longerThan = Duration(filter.DurationLongerThan);
            var shorterThan = Duration(filter.DurationShorterThan);
            var properties = (filter.Properties ?? Enumerable.Empty<ApiLogEntryProperty>()).Where(p => p != null && !string.IsNullOrEmpty(p.Key)).ToList();
            return e => Wanted(filter.DomainId, e.DomainId)
                && (filter.Source == null || filter.Source == e.Source)
                && Wanted(filter.Consumer, e.Consumer)
                && Wanted(filter.Provider, e.Provider)
                && Wanted(filter.Api, e.Api)
                && Wanted(filter.Method, e.Method)
                && (filter.StartTimeFrom == null || e.StartTime.ToUniversalTime() >= filter.StartTimeFrom.Value.ToUniversalTime())
                && (filter.StartTimeTo == null || e.StartTime.ToUniversalTime() <= filter.StartTimeTo.Value.ToUniversalTime())
                && (longerThan == null || e.DurationValue > longerThan.Value)
                && (shorterThan == null || e.DurationValue < shorterThan.Value)
                && (filter.Status == null || filter.Status == e.Status)
                && properties.All(p => (e.Properties ?? Enumerable.Empty<ApiLogEntryProperty>())
                        .Any(q => q != null && Same(q.Key, p.Key) && (p.Value == null || q.Value == p.Value)));
        }

        // The client writes a duration of zero for a filter without one: no limit then.
        private static TimeSpan? Duration(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            TimeSpan value;
            if (!TimeSpan.TryParseExact(text, ApiLogEntryJson.TimespanFormat, null, out value))
                throw new BadFilterException("duration '" + text + "'");
            return value == TimeSpan.Zero ? (TimeSpan?)null : value;
        }

        private static ApiLogEntryJson Copy(ApiLogEntryJson e, bool includeProperties)
        {
            return new ApiLogEntryJson
            {
                Id = e.Id, DomainId = e.DomainId, Source = e.Source, Consumer = e.Consumer, Provider = e.Provider,
                Api = e.Api, Method = e.Method, StartTime = e.StartTime, Duration = e.Duration, Status = e.Status,
                Properties = includeProperties ? (e.Properties ?? Enumerable.Empty<ApiLogEntryProperty>()).ToArray() : null,
            };
        }

        // ---------------- helpers

        public string Describe()
        {
            lock (_lock)
                return _sysLog.Count + " SysLog items, " + _audit.Count + " audit entries, " + _apiLog.Count(e => !e.Archived) +
                    " API log entries (" + _apiLog.Count(e => e.Archived) + " archived)";
        }

        private static string[] Distinct(IEnumerable<string> values)
        {
            return values.Where(v => !string.IsNullOrEmpty(v)).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(v => v).ToArray();
        }

        private static bool Wanted(string wanted, string value)
        {
            return string.IsNullOrEmpty(wanted) || Same(wanted, value);
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static bool Contains(string value, string part)
        {
            return value != null && value.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}

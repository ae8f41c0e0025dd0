/*
 * Converts an agent-side log item into the wire shape sent to the log service and adds the
 * caller's application key. The constructor copies the scalar fields directly. It maps the agent's
 * Facility and LogLevel enums case by case to this namespace's SysLogFacility and SysLogLevel, and
 * throws ArgumentOutOfRangeException for any value that has no case. Context entries are rebuilt
 * as SysLogItemContext key/value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SysLogAgent = PRIVITIA.Welfare.Common.SysLogAgent;

namespace PRIVITIA.Welfare.Common.Diagnostics.Client
{
    [DataContract]
    internal class SysLogItem
    {
        public SysLogItem(SysLogAgent.SysLogItem item, string applicationKey)
        {
            // Only item is checked; a null applicationKey is copied through unchanged.
            if (item == null)
                throw new ArgumentNullException("item");

            ApplicationKey = applicationKey;
            Content = item.Content;
            // ToContext calls Select immediately, so a null SysLogItemContext on the agent item
            // throws ArgumentNullException here. The projection itself is lazy and runs only when
            // Context is enumerated, for example during serialization.
            Context = ToContext(item);
            CorrelationId = item.CorrelationId;
            Domain = item.Domain;
            Facility = ToFacility(item);
            HostName = item.HostName;
            LogLevel = ToLogLevel(item);
            LogTime = item.LogTime;
            Message = item.Message;
            Source = item.Source;
        }

        [DataMember]
        public string ApplicationKey { get; set; }

        [DataMember]
        public string Content { get; set; }

        /// <summary>
        /// Holds the lazy projection built by ToContext. Each enumeration creates new
        /// SysLogItemContext objects from the agent's current collection.
        /// </summary>
        [DataMember]
        public IEnumerable<SysLogItemContext> Context { get; set; }

        [DataMember]
        public string CorrelationId { get; set; }

        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public SysLogFacility Facility { get; set; }

        [DataMember]
        public string HostName { get; set; }

        [DataMember]
        public SysLogLevel LogLevel { get; set; }

        [DataMember]
        public DateTime LogTime { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string Source { get; set; }

        private static IEnumerable<SysLogItemContext> ToContext(SysLogAgent.SysLogItem item)
        {
            return item.SysLogItemContext.Select(
                (x) =>
                {
                    return new SysLogItemContext
                    {
                        Key = x.Key,
                        Value = x.Value,
                    };
                });
        }

        private static SysLogFacility ToFacility(SysLogAgent.SysLogItem item)
        {
            // Mapping case by case keeps the result correct even if the two enums' underlying
            // numbers differ.
            switch (item.Facility)
            {
                case SysLogAgent.Facility.Application:
                    return SysLogFacility.Application;
                case SysLogAgent.Facility.Security:
                    return SysLogFacility.Security;
                default:
                    // Any other value, such as an undefined number cast to Facility, throws with
                    // the parameter name Facility and the value that could not be mapped.
                    throw new ArgumentOutOfRangeException("Facility", item.Facility, null);
            }
        }

        private static SysLogLevel ToLogLevel(SysLogAgent.SysLogItem item)
        {
            // All eight agent levels, from Emergency to Debug, map to the SysLogLevel of the same
            // name; any other value throws below.
            switch (item.LogLevel)
            {
                case SysLogAgent.LogLevel.Emergency:
                    return SysLogLevel.Emergency;
                case SysLogAgent.LogLevel.Alert:
                    return SysLogLevel.Alert;
                case SysLogAgent.LogLevel.Critical:
                    return SysLogLevel.Critical;
                case SysLogAgent.LogLevel.Error:
                    return SysLogLevel.Error;
                case SysLogAgent.LogLevel.Warning:
                    return SysLogLevel.Warning;
                case SysLogAgent.LogLevel.Notice:
                    return SysLogLevel.Notice;
                case SysLogAgent.LogLevel.Information:
                    return SysLogLevel.Information;
                case SysLogAgent.LogLevel.Debug:
                    return SysLogLevel.Debug;
                default:
                    throw new ArgumentOutOfRangeException("LogLevel", item.LogLevel, null);
            }
        }
    }
}

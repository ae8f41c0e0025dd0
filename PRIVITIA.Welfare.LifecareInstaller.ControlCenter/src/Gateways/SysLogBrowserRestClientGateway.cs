/*
 * Adapts an ISysLogBrowserRestClient to ISysLogGateway: search arguments become a SysLogFilter,
 * the contract items the client returns are mapped into SysLogItem models, and search criteria and
 * domain lists are passed through. A blank domain makes Browse and GetSearchInformation return
 * empty results without calling the client. The injected client is shared by all calls on the
 * instance.
 */
using System;
using System.Collections.Generic;
using Contracts = PRIVITIA.Welfare.Common.Contracts.LogService.V1;
using System.Linq;
using PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public class SysLogBrowserRestClientGateway : ISysLogGateway
    {
        private readonly ISysLogBrowserRestClient _sysLogBrowser;

        public SysLogBrowserRestClientGateway(ISysLogBrowserRestClient sysLogBrowser)
        {
            _sysLogBrowser = sysLogBrowser;
        }

        public IEnumerable<SysLogItem> Browse(string domain, DateTime from, DateTime to, string host, string logLevel, string source, string correlationId, int count, string applicationKey)
        {
            // Checked before any filter is built, so a blank domain returns nothing even when a
            // correlation id is given.
            if (string.IsNullOrWhiteSpace(domain))
            {
                return Enumerable.Empty<SysLogItem>();
            }

            var filter = CreateSyslogFilter(domain, from, to, host, logLevel, correlationId, count, source, applicationKey);
            // BrowseLogItems is called at once when Browse runs, but Select is deferred: items are
            // mapped only when the result is enumerated, and each enumeration creates new
            // SysLogItem objects.
            return _sysLogBrowser.BrowseLogItems(filter)
                .Select(i =>
                {
                    // LogLevel, Facility and ItemId become strings, and HostName goes into Host.
                    // ToLocalTime leaves a Local LogTime unchanged and treats an Unspecified one
                    // as UTC.
                    var newItem = new SysLogItem
                        {
                            CorrelationId = i.CorrelationId,
                            LogLevel = i.LogLevel.ToString(),
                            Source = i.Source,
                            Domain = i.Domain,
                            SubDomain = i.SubDomain,
                            Message = i.Message,
                            MessageCount = i.MessageCount,
                            Content = i.Content,
                            ContentType = i.ContentType,
                            Facility = i.Facility.ToString(),
                            AssemblyName = i.AssemblyName,
                            Host = i.HostName,
                            ActiveUser = i.ActiveUser,
                            ActiveActor = i.ActiveActor,
                            Id = i.ItemId.ToString(),
                            LogTime = i.LogTime.ToLocalTime(),
                            ApplicationKey = i.ApplicationKey
                        };

                    // Copies each context pair into newItem.Context, which must already exist on a
                    // new SysLogItem, because nothing here assigns it.
                    i.Context.ForEach(c =>
                        {
                            newItem.Context.Add(new SysLogContextItem(c.Key, c.Value));
                        });

                    return newItem;
                });
        }

        private static Contracts.SysLogFilter CreateSyslogFilter(string domain, DateTime from, DateTime to, string host, string logLevel, string correlationId, int count, string source, string applicationKey)
        {
            // A correlation id overrides every other criterion: the filter then carries only that
            // id, with no domain, dates, host, level, source, count or application key.
            if (!string.IsNullOrWhiteSpace(correlationId))
            {
                return new Contracts.SysLogFilter
                {
                    CorrelationId = correlationId
                };
            }
            Contracts.SysLogLevel? localLogLevel;
            Contracts.SysLogLevel parsed;
            // Parsing ignores case, and text that matches no member, such as an empty string,
            // leaves LogLevel null.
            if (!Enum.TryParse(logLevel, true, out parsed))
            {
                localLogLevel = null;
            }
            else
            {
                localLogLevel = parsed;
            }
            return new Contracts.SysLogFilter
                {
                    Domain = domain,
                    Source = source,
                    StartDateTime = from,
                    EndDateTime = to,
                    HostName = host,
                    ItemCount = count,
                    LogLevel = localLogLevel,
                    ApplicationKey = applicationKey
                };
        }

        public SearchInformationResult GetSearchInformation(string domain)
        {
            if (string.IsNullOrWhiteSpace(domain))
            {
                // Returns four empty lists rather than nulls, so a blank domain gives the same
                // shape of result as a real query.
                return new SearchInformationResult {LogLevels = new List<string>(), Sources = new List<string>(), Hosts = new List<string>(), ApplicationKeys = new List<string>()};
            }

            var criterias = _sysLogBrowser.GetSearchCriterias(domain);

            return new SearchInformationResult
                {
                    Hosts = criterias.Hosts,
                    LogLevels = criterias.LogLevels,
                    Sources = criterias.Sources,
                    ApplicationKeys = criterias.ApplicationKeys
                };
        }

        public IEnumerable<string> GetDomains()
        {
            return _sysLogBrowser.GetDomains();
        }
    }
}

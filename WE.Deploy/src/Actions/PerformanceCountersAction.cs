/*
 * Creates the Windows performance counters that an app's configuration declares, grouped by
 * category. Install returns early if there are no counters, or if the current process identity is
 * unavailable or not in the Administrator role. Otherwise EnsureCounters groups the counters by
 * category. A category is left alone when every wanted counter already exists; otherwise it is
 * deleted and recreated as multi-instance. Any exception during creation is logged as a warning
 * and not thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Principal;
using PRIVITIA.Welfare.Common.Diagnostics;
using WE.Deploy.Entities;

namespace WE.Deploy.Actions {
    public class PerformanceCountersAction {
        private readonly ISysLogBase _log;

        public PerformanceCountersAction(ISysLogBase log) {
            _log = log;
        }

        public void Install(IisAppConfig appConfig) {
            var performanceCounters = appConfig.PerformanceCounters;
            if (performanceCounters.Count == 0) {
                _log.ReportDebug("No performance counters to deploy");
                return;
            }

            // Administrator rights are checked before any counter is touched; the identity is
            // disposed right after the role check.
            var windowsIdentity = GetCurrentWindowsIdentity();
            if (windowsIdentity == null) {
                _log.ReportInformation("Skipping performance counter creation, unable to determine WindowsIdentity");
                return;
            }

            var principal = new WindowsPrincipal(windowsIdentity);
            var isAdministrator = principal.IsInRole(WindowsBuiltInRole.Administrator);
            windowsIdentity.Dispose();
            if (!isAdministrator) {
                _log.ReportInformation("Skipping performance counter creation, WindowsIdentity not in Administrator role");
                return;
            }

            try {
                EnsureCounters(performanceCounters);
            }
            catch (Exception ex) {
                _log.ReportWarning("Failed to create performance counters due to: " + ex.Message, ex);
            }
        }

        private void EnsureCounters(IEnumerable<PerformanceCounterInfo> performanceCounters) {
            // Uses the dictionary's default ordinal comparer, so category names that differ only
            // in case form separate groups.
            var performanceCountersByCounterCategory = new Dictionary<string, List<PerformanceCounterInfo>>();
            foreach (var performanceCounter in performanceCounters) {
                if (!performanceCountersByCounterCategory.ContainsKey(performanceCounter.Category)) {
                    performanceCountersByCounterCategory[performanceCounter.Category] = new List<PerformanceCounterInfo>();
                }
                performanceCountersByCounterCategory[performanceCounter.Category].Add(performanceCounter);
            }
            foreach (var performanceCounterCategoryKeyValue in performanceCountersByCounterCategory) {
                EnsureCounters(performanceCounterCategoryKeyValue.Key, performanceCounterCategoryKeyValue.Value);
            }
        }

        private void EnsureCounters(string category, IEnumerable<PerformanceCounterInfo> counters) {
            var performanceCounterCreationDatas = new List<CounterCreationData>();
            foreach (var counter in counters) {
                performanceCounterCreationDatas.Add(new CounterCreationData(counter.Name, counter.Description, counter.Type));
            }
            var performanceCountersToCreate = performanceCounterCreationDatas.ToArray();

            // An existing category is kept only when every wanted counter is present; counters
            // already in it beyond the configured ones do not matter. If any is missing, the whole
            // category is deleted and rebuilt with only the configured counters.
            var recreateCounters = true;
            if (PerformanceCounterCategory.Exists(category)) {
                var allCountersExists = true;
                foreach (var performanceCounterToCreate in performanceCountersToCreate) {
                    if (!PerformanceCounterCategory.CounterExists(performanceCounterToCreate.CounterName, category)) {
                        allCountersExists = false;
                        break;
					}
                }

                if (allCountersExists) {
					_log.ReportDebug("Performance counters in category " + category + " already exist, skipping recreatation");
					recreateCounters = false;
                } else {
					_log.ReportInformation("Deleting performance counter category " + category + " before recreating");
					PerformanceCounterCategory.Delete(category);
				}
            }

            if (recreateCounters) {
                _log.ReportInformation(string.Format("Creating performance counter category {0} with {1} counters", category, performanceCountersToCreate.Length));
                // The category name is also used as its help text; each counter's name,
                // description and type come from its PerformanceCounterInfo.
                PerformanceCounterCategory.Create(category, category, PerformanceCounterCategoryType.MultiInstance, new CounterCreationDataCollection(performanceCountersToCreate));
            }
        }

        /// <summary>
        /// Returns null instead of throwing, so Install can skip counter creation.
        /// </summary>
        private static WindowsIdentity GetCurrentWindowsIdentity() {
            try {
                return WindowsIdentity.GetCurrent();
            }
            catch (Exception) {
                return null;
            }
        }
    }
}

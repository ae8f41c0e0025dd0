using PRIVITIA.Welfare.Common.Contracts.LogService.V1;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    /// <summary>
    /// An item in the audit log filter items list.
    /// </summary>
    public class AuditLogItem : ObservableObject
    {
        /// <summary>
        /// The user selectable plultible audit log filters.
        /// </summary>
        public AuditFilter AuditFilter { get; set; }

        /// <summary>
        /// The available filter options that the user can select from. 
        /// </summary>
        public AuditFilterOptions FilterOptions { get; set; }

        /// <summary>
        /// The found log entries.
        /// </summary>
        public AuditLogList LogList { get; set; }
    }
}

/*
 * A log entry with user, role, workstation, time and text as strings, plus an integer type.
 */
namespace PRIVITIA.Welfare.Common.TSS.Entities
{
    public class LogItem
    {
        public string User { get; set; }
        public string Role { get; set; }
        public string Workstation { get; set; }
        public string Time { get; set; }
        public string Text { get; set; }
        public int Type { get; set; }
    }
}

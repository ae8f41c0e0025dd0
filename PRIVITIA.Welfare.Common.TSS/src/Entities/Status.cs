namespace PRIVITIA.Welfare.Common.TSS.Entities
{
    /// <summary>
    /// A TSS status: the code (see TssStatus) and its text; Command names the script command an
    /// ImportStatus reports on.
    /// </summary>
    public class Status
    {
        public string Command { get; set; }
        public int Code { get; set; }
        public string Description { get; set; }
    }
}
